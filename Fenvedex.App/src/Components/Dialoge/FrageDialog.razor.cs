/*
 * Renders a confirmation prompt inside a MudBlazor dialog by building the render tree in code. The
 * Text parameter fills the body, and two buttons close the surrounding dialog instance. "Nein"
 * cancels it, while "Ja" closes it with an Ok result carrying true, so callers tell the two apart
 * by the result's Canceled flag.
 */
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
    /// Cascaded by the hosting dialog, and both button handlers use it, so the component only works
    /// when shown through the dialog service.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        // Sequence numbers 0 to 17 are constant and unique, so the renderer matches the same
        // frames on every render.
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(inhalt =>
        {
            inhalt.OpenComponent<MudText>(2);
            inhalt.AddComponentParameter(3, "Style", "white-space: pre-line");
            inhalt.AddAttribute(4, "ChildContent", (RenderFragment)(t => { t.AddContent(5, Text); }));
            inhalt.CloseComponent();
        }));
        builder.AddAttribute(6, "DialogActions", (RenderFragment)(knoepfe =>
        {
            knoepfe.OpenComponent<MudButton>(7);
            // Cancel yields a canceled result, which JaAsync reports as false.
            knoepfe.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
            knoepfe.AddAttribute(9, "ChildContent", (RenderFragment)(t => { t.AddContent(10, Nein); }));
            knoepfe.CloseComponent();
            knoepfe.AddMarkupContent(11, "\n        ");
            knoepfe.OpenComponent<MudButton>(12);
            knoepfe.AddComponentParameter(13, "Color", Farbe);
            knoepfe.AddComponentParameter(14, "Variant", Variant.Filled);
            knoepfe.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Close(DialogResult.Ok(true))));
            knoepfe.AddAttribute(16, "ChildContent", (RenderFragment)(t => { t.AddContent(17, Ja); }));
            knoepfe.CloseComponent();
        }));
        builder.CloseComponent();
    }

    [Parameter] public string Text { get; set; } = "";
    [Parameter] public string Ja { get; set; } = "OK";
    /// <summary>
    /// The default label comes from Core.Text.L with a German and an English wording, and JaAsync
    /// replaces it only when given a non-null nein.
    /// </summary>
    [Parameter] public string Nein { get; set; } = Core.Text.L("Abbrechen", "Cancel");
    [Parameter] public Color Farbe { get; set; } = Color.Primary;
}
