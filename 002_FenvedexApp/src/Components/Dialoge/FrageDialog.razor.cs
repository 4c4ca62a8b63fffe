using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Color = MudBlazor.Color;

namespace Fenvedex.App.Components.Dialoge;

/// <summary>Der schlanke Frage-Dialog: zeigt den Text, "Nein" bricht ab, "Ja" schliesst
/// mit Bestaetigung.</summary>
public class FrageDialog : ComponentBase
{
    /// <summary>
    /// MudBlazor cascades this only when the dialog is opened through IDialogService. If it is
    /// rendered directly, it stays null and the buttons throw.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudDialog>(0);
        __builder.AddAttribute(1, "DialogContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<MudText>(2);
            // pre-line keeps the line breaks in Text, so callers can pass multi-line questions.
            __builder2.AddComponentParameter(3, "Style", (object)"white-space: pre-line");
            __builder2.AddAttribute(4, "ChildContent", (RenderFragment)((__builder3) => { __builder3.AddContent(5, Text); }));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(6, "DialogActions", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<MudButton>(7);
            // Cancel produces a canceled result, which JaAsync reports as false.
            __builder2.AddComponentParameter(8, "OnClick", (object)EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)((__builder3) => { __builder3.AddContent(10, Nein); }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(11, "\n        ");
            __builder2.OpenComponent<MudButton>(12);
            __builder2.AddComponentParameter(13, "Color", (object)Farbe);
            __builder2.AddComponentParameter(14, "Variant", (object)Variant.Filled);
            // This is the only path that closes with a non-canceled result, so it is the only way
            // JaAsync returns true.
            __builder2.AddComponentParameter(15, "OnClick", (object)EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Close(DialogResult.Ok(true))));
            __builder2.AddAttribute(16, "ChildContent", (RenderFragment)((__builder3) => { __builder3.AddContent(17, Ja); }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    [Parameter] public string Text { get; set; } = "";
    [Parameter] public string Ja { get; set; } = "OK";
    /// <summary>
    /// This default is resolved each time a dialog instance is created, so it follows the language
    /// at that moment.
    /// </summary>
    [Parameter] public string Nein { get; set; } = Core.Text.L("Abbrechen", "Cancel");
    [Parameter] public Color Farbe { get; set; } = Color.Primary;
}
