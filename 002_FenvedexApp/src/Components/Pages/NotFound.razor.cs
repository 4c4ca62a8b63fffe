using Microsoft.AspNetCore.Components;
using Fenvedex.Core;

namespace Fenvedex.App.Components.Pages;

/// <summary>
/// 2.2.8 – gedeckter Fallback für nicht vorhandene Adressen oder fehlende Rechte (der
/// Inhalt verrät nichts: kein Datensatz sichtbar, kein Titel der abgelehnten Seite – 9.4).
/// </summary>
[Route("/not-found")]
public class NotFound : ComponentBase
{
    /// <summary>
    /// The sequence numbers are fixed per call site, so Blazor can diff renders by them. Keep them
    /// unique and unchanged when editing.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudContainer>(0);
        __builder.AddComponentParameter(1, "MaxWidth", (object)MudBlazor.MaxWidth.Large);
        __builder.AddComponentParameter(2, "Class", (object)"py-4 px-3");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<MudBlazor.MudText>(4);
            __builder2.AddComponentParameter(5, "Typo", (object)MudBlazor.Typo.h5);
            // This styles the heading at h5 size, but it is still the page's h1 for structure and
            // screen readers.
            __builder2.AddComponentParameter(6, "HtmlTag", (object)"h1");
            __builder2.AddComponentParameter(7, "Class", (object)"mb-2");
            // The message stays generic and shows no title or record of the page that was not
            // found or was refused.
            __builder2.AddAttribute(8, "ChildContent", (RenderFragment)((__builder3) => { __builder3.AddContent(9, Text.L("Nicht gefunden", "Not found")); }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(10, "\n    ");
            __builder2.OpenComponent<MudBlazor.MudButton>(11);
            // Links to the root route, which is the overview.
            __builder2.AddComponentParameter(12, "Href", (object)"/");
            __builder2.AddComponentParameter(13, "Variant", (object)MudBlazor.Variant.Filled);
            __builder2.AddComponentParameter(14, "Color", (object)MudBlazor.Color.Primary);
            __builder2.AddAttribute(15, "ChildContent", (RenderFragment)((__builder3) => { __builder3.AddContent(16, Text.L("Zur Übersicht", "To the overview")); }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
