namespace Fenvedex.App.Components.Pages;

using Fenvedex.Core;

public partial class Kunden : BetreiberSeite, IDisposable
{
    List<HubKunde>? _liste;
    string? _suche;
    Betrieb.Sortierung _sort;
    /// <summary>
    /// Number of rows shown. Each "Show more" click adds 200, and a new search resets it.
    /// </summary>
    int _anzahl = 200;
    CancellationTokenSource? _lauf;

    static (Betrieb.Sortierung S, string T)[] Sortierungen => new[]
    {
        (Betrieb.Sortierung.Umsatz, Text.L("Umsatz", "Revenue")),
        (Betrieb.Sortierung.Mrr, "MRR"),
        (Betrieb.Sortierung.Neu, Text.L("Neueste", "Newest")),
        (Betrieb.Sortierung.Name, Text.L("Name", "Name")),
    };

    protected override async Task LadenAsync()
    {
        if (Konto is null) return;
        // Cancels any load still running before starting another; Dispose cancels the same source
        // when the page closes. Only the newest load clears Laedt.
        _lauf?.Cancel();
        var lauf = _lauf = new CancellationTokenSource();
        Laedt = true;
        try
        {
            var r = await Client.KundenAsync(Konto.Server, Konto.Token, null, _lauf.Token);
            if (await PruefenAsync(r)) return;
            _liste = r.Wert;
        }
        finally { if (_lauf == lauf) Laedt = false; }
    }

    Task SucheAsync(string s)
    {
        _suche = s;
        _anzahl = 200; // Standard: erste 200 der Liste
        return Task.CompletedTask;
    }

    public void Dispose() => _lauf?.Cancel();
}
