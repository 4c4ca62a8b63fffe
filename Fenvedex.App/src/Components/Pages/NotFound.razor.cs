/*
 * Serves the /not-found route with a fixed page: a localized "Not found" heading and a filled
 * button linking to the root path. It takes no parameters and reads no route data, so the output
 * is identical whatever address or missing right led here.
 */
using Microsoft.AspNetCore.Components;
using Fenvedex.Core;

namespace Fenvedex.App.Components.Pages;

/// <summary>
/// Gedeckter Fallback für nicht vorhandene Adressen oder fehlende Rechte (der
/// Inhalt verrät nichts: kein Datensatz sichtbar, kein Titel der abgelehnten Seite).
/// </summary>
[Route("/not-found")]
public class NotFound : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudContainer>(0);
        builder.AddComponentParameter(1, "MaxWidth", MudBlazor.MaxWidth.Large);
        builder.AddComponentParameter(2, "Class", "py-4 px-3");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(seite =>
        {
            seite.OpenComponent<MudBlazor.MudText>(4);
            seite.AddComponentParameter(5, "Typo", MudBlazor.Typo.h5);
            // Typo gives the h5 look while HtmlTag emits an h1, so the page keeps a top-level
            // heading at a smaller size.
            seite.AddComponentParameter(6, "HtmlTag", "h1");
            seite.AddComponentParameter(7, "Class", "mb-2");
            seite.AddAttribute(8, "ChildContent", (RenderFragment)(t => { t.AddContent(9, Text.L("Nicht gefunden", "Not found")); }));
            seite.CloseComponent();
            seite.AddMarkupContent(10, "\n    ");
            seite.OpenComponent<MudBlazor.MudButton>(11);
            // "/" is the app root, which the button label calls the overview.
            seite.AddComponentParameter(12, "Href", "/");
            seite.AddComponentParameter(13, "Variant", MudBlazor.Variant.Filled);
            seite.AddComponentParameter(14, "Color", MudBlazor.Color.Primary);
            seite.AddAttribute(15, "ChildContent", (RenderFragment)(t => { t.AddContent(16, Text.L("Zur Übersicht", "To the overview")); }));
            seite.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
