/*
 * Shows the account's own instances and, for operators, lets a search ask the hub for further
 * instances they are not a member of. LadenAsync runs once the base class knows the account,
 * stores the overview in _u and writes the returned account back to the Kontospeicher. SucheAsync
 * cancels the previous search through _lauf before starting the next one. A cancelled request ends
 * as "abgebrochen", which PruefenAsync ends quietly, so a late answer cannot overwrite newer hits.
 * Dispose cancels the search still running.
 */
namespace Fenvedex.App.Components.Pages;

using Fenvedex.App.Components.Dialoge;
using Fenvedex.Core;
using Microsoft.AspNetCore.Components;
using MudBlazor;

public partial class Uebersicht : BetreiberSeite, IDisposable
{
    [Inject] IDialogService Dialoge { get; set; } = default!;

    /// <summary>
    /// Null until the first successful load. A failed reload keeps the previous overview.
    /// </summary>
    HubUebersicht? _u;
    string? _suche;
    /// <summary>Der Produkt-Code des gewählten Chips; null zeigt alle.</summary>
    string? _produkt;
    /// <summary>
    /// Null while no hub search applies. _weitereGesamt holds the hub's total, which may be larger
    /// than this list.
    /// </summary>
    IReadOnlyList<HubInstanz>? _weitere;
    int _weitereGesamt;
    CancellationTokenSource? _lauf;

    // Die Übersicht steht jedem Konto offen, nicht nur Betreibern.
    protected override bool NurBetreiber => false;

    protected override async Task LadenAsync()
    {
        if (Konto is null) return;
        // Laedt is reset in finally, so a load that fails or redirects does not leave the page
        // loading.
        Laedt = true;
        try
        {
            var r = await Client.UebersichtAsync(Konto.Server, Konto.Token);
            if (await PruefenAsync(r)) return;
            _u = r.Wert;
            // The account data in the answer replaces the stored account, so later pages use the
            // hub's current state.
            await Konten.AktualisierenAsync(r.Wert.Konto);
        }
        finally { Laedt = false; }
    }

    // Die eigenen Instanzen filtert die Seite selbst; Betreiber fragen zusätzlich den Hub nach weiteren.
    async Task SucheAsync(string s)
    {
        _suche = s;
        // This runs before the checks below, so clearing the text also cancels a pending search
        // and drops its answer.
        _lauf?.Cancel();
        // The operator right is read from the loaded overview (_u), not from Konto. Before the
        // first load, blank input or a non-operator clears the extra hits.
        if (Konto is null || _u?.Konto.Betreiber != true || string.IsNullOrWhiteSpace(s))
        {
            _weitere = null;
            return;
        }
        _lauf = new CancellationTokenSource();
        var r = await Client.UebersichtAsync(Konto.Server, Konto.Token, s, _lauf.Token);
        // On an error the previous hits stay in _weitere.
        if (await PruefenAsync(r)) return;
        _weitere = r.Wert.Weitere;
        _weitereGesamt = r.Wert.WeitereGesamt;
    }

    async Task AbmeldenAsync()
    {
        // If the dialog is not confirmed, nothing is sent and the account stays.
        if (Konto is null || !await Dialoge.JaAsync(L("Abmelden", "Sign out"),
                L($"{Konto.Email} auf diesem Gerät abmelden?", $"Sign {Konto.Email} out on this device?"), L("Abmelden", "Sign out")))
            return;
        // The hub's answer is not checked, so the account is forgotten locally even when the hub
        // cannot be reached.
        await Client.AbmeldenAsync(Konto.Server, Konto.Token);
        await Konten.VergessenAsync();
        Nav.NavigateTo("/anmelden", replace: true);
    }

    /// <summary>
    /// Only the search is tied to _lauf. A running LadenAsync is not cancelled.
    /// </summary>
    public void Dispose() => _lauf?.Cancel();
}
