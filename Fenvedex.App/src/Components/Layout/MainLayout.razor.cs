/*
 * Builds the app's shared layout by hand in a render tree, without Razor markup. The constructor
 * creates one MudBlazor theme, and each render passes it to the theme provider. Popover, dialog
 * and snackbar providers are rendered once each, ahead of the layout. Below them sits an app bar
 * with the brand link and a named section slot that pages fill, with the current page's body
 * underneath.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using MudBlazor;

namespace Fenvedex.App.Components.Layout;

/// <summary>
/// Hauptlayout der App: MudBlazor-Theme + Leiste mit SectionOutlet fuer
/// seitenspezifische Leisten-Inhalte (Zurueck-Button, Plattform-Badge,
/// Toolbar). Seiten liefern diese per @<code>&lt;SectionContent SectionName="leiste"&gt;</code>.
/// </summary>
public class MainLayout : LayoutComponentBase
{
    /// <summary>
    /// Created once per layout instance, so every render passes the same theme object to the theme
    /// provider.
    /// </summary>
    private readonly MudTheme _theme;

    public MainLayout()
    {
        _theme = new MudTheme
        {
            PaletteLight = new PaletteLight
            {
                Primary = "#1d4ed8",
                PrimaryContrastText = "#ffffff",
                Secondary = "#0f172a",
                AppbarBackground = "#0f172a",
                AppbarText = "#ffffff",
                Background = "#f1f5f9",
                Surface = "#ffffff",
                TextPrimary = "#0f172a",
                Success = "#15803d",
                Error = "#c62828",
            },
            Typography = new Typography
            {
                Default = new DefaultTypography
                {
                    FontFamily = ["system-ui", "-apple-system", "Segoe UI", "Roboto", "sans-serif"],
                },
            },
            LayoutProperties = new LayoutProperties { DefaultBorderRadius = "10px" },
        };
    }

    /// <summary>
    /// The sequence numbers are fixed literals that Blazor's diffing uses to match frames between
    /// renders, so each one must stay constant and must not be computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Globale MudBlazor-Provider
        builder.OpenComponent<MudThemeProvider>(0);
        builder.AddComponentParameter(1, "Theme", _theme);
        // Dark mode is fixed off, so the light palette set in the constructor is the one in
        // effect.
        builder.AddComponentParameter(2, "IsDarkMode", false);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n");

        builder.OpenComponent<MudPopoverProvider>(4);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\n");

        builder.OpenComponent<MudDialogProvider>(6);
        builder.AddComponentParameter(7, "CloseOnEscapeKey", (bool?)true);
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\n");

        builder.OpenComponent<MudSnackbarProvider>(9);
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\n\n");

        // Layout: Leiste oben, darunter der Seiteninhalt
        builder.OpenComponent<MudLayout>(11);
        // The nested fragments use their own builder parameters, but their sequence numbers
        // continue the same fixed numbering.
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudAppBar>(13);
            layout.AddComponentParameter(14, "Elevation", 0);
            layout.AddComponentParameter(15, "Class", "h141-bar");
            layout.AddAttribute(16, "ChildContent", (RenderFragment)(bar =>
            {
                bar.AddMarkupContent(17, "<a href=\"/\" class=\"h141-brand\"><img src=\"img/symbol.svg\" class=\"h141-brand__icon\" alt>\n            <span>FENVEDEX</span></a>\n        ");
                bar.OpenComponent<MudSpacer>(18);
                bar.CloseComponent();
                bar.AddMarkupContent(19, "\n        ");
                // This slot shows whatever a page supplies under the section name "leiste". A page
                // that supplies nothing leaves the right side of the bar empty.
                bar.OpenComponent<SectionOutlet>(20);
                bar.AddComponentParameter(21, "SectionName", "leiste");
                bar.CloseComponent();
            }));
            layout.CloseComponent();
            layout.AddMarkupContent(22, "\n\n    ");

            layout.OpenComponent<MudMainContent>(23);
            layout.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
            {
                // Body is the routed page content that LayoutComponentBase receives for this
                // layout.
                content.AddContent(25, Body);
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
