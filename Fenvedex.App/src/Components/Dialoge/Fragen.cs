/*
 * Extends IDialogService to open FrageDialog with a title, text and button labels, await the
 * user's choice and turn it into a bool.
 */
using System.Threading.Tasks;
using MudBlazor;
using Color = MudBlazor.Color;

namespace Fenvedex.App.Components.Dialoge;

/// <summary>Stellt eine Frage im <see cref="FrageDialog"/>; liefert true nur, wenn sie
/// bestaetigt wurde.</summary>
public static class Fragen
{
    /// <summary>
    /// Shared options: the dialog is capped at extra-small width and stretched to fill that width.
    /// </summary>
    private static readonly DialogOptions Klein = new() { MaxWidth = MaxWidth.ExtraSmall, FullWidth = true };

    public static async Task<bool> JaAsync(this IDialogService d, string titel, string text, string ja,
        bool gefaehrlich = false, string? nein = null)
    {
        var p = new DialogParameters<FrageDialog>
        {
            { x => x.Text, text },
            { x => x.Ja, ja },
            { x => x.Farbe, gefaehrlich ? Color.Error : Color.Primary },
        };
        if (nein is not null)
        {
            p.Add(x => x.Nein, nein);
        }

        var dialog = await d.ShowAsync<FrageDialog>(titel, p, Klein);
        var ergebnis = await dialog.Result;
        // A null result or a canceled one ("Nein" button) yields false, and any other close counts
        // as confirmation.
        return ergebnis is not null && !ergebnis.Canceled;
    }
}
