/*
 * Loads one customer's details for this page from the account's server, keyed by the Id parameter,
 * and reloads only when that Id changes.
 */
using Fenvedex.Core;
using Microsoft.AspNetCore.Components;

namespace Fenvedex.App.Components.Pages;

public partial class Kunde : BetreiberSeite
{
    [Parameter] public string Id { get; set; } = "";
    /// <summary>
    /// Holds the Id most recently loaded, so a parameter update with the same Id does not fetch
    /// again.
    /// </summary>
    private string _geladen = "";
    private HubKundeDetail? _d;

    protected override async Task OnParametersSetAsync()
    {
        // Ein neu geladener Kunde muss selbst verbinden, sobald die Konten da sind.
        if (Konto is not null && _geladen != Id) await LadenAsync();
    }

    protected override async Task LadenAsync()
    {
        if (Konto is null) return;
        Laedt = true;
        _geladen = Id;
        try
        {
            var r = await Client.KundeAsync(Konto.Server, Konto.Token, Id);
            // A missing customer clears _d so the previous customer's details are not shown. When
            // PruefenAsync returns true, _d keeps its old value.
            if (r.Fehler == "not_found") { Fehler = L("Diesen Kunden gibt es nicht (mehr).", "This customer does not exist (any more)."); _d = null; return; }
            if (await PruefenAsync(r)) return;
            _d = r.Wert;
        }
        finally { Laedt = false; }
    }
}
