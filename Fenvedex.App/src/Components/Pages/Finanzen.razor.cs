/*
 * Fetches finance data for the current account from its server into _f, setting Laedt while the
 * request runs.
 */
using Fenvedex.Core;

namespace Fenvedex.App.Components.Pages;

public partial class Finanzen
{
    HubFinanzen? _f;

    protected override async Task LadenAsync()
    {
        if (Konto is null) return;
        Laedt = true;
        try
        {
            var r = await Client.FinanzenAsync(Konto.Server, Konto.Token);
            // When PruefenAsync returns true, _f keeps its previous value, and finally still
            // clears Laedt.
            if (await PruefenAsync(r)) return;
            _f = r.Wert;
        }
        finally { Laedt = false; }
    }
}
