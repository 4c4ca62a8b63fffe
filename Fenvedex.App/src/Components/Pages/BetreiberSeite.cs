using Fenvedex.Core;
using Microsoft.AspNetCore.Components;

namespace Fenvedex.App.Components.Pages;

/// <summary>
/// Grundlage der Seiten des Cockpits: ohne Konto geht es zur Anmeldung, ein Konto ohne
/// Betreiber-Recht sieht NotFound. LadenAsync läuft, sobald das Konto bekannt ist.
/// </summary>
public abstract class BetreiberSeite : ComponentBase
{
    [Inject] protected HubClient Client { get; set; } = default!;
    [Inject] protected Kontospeicher Konten { get; set; } = default!;
    [Inject] protected NavigationManager Nav { get; set; } = default!;
    [Inject] protected Verwaltung Verwaltung { get; set; } = default!;

    // Der Server der letzten Anmeldung, für das statische PortalAsync.
    private static string _server = Kontospeicher.StandardServer;

    protected Angemeldet? Konto { get; private set; }
    protected bool Laedt { get; set; }
    protected string Fehler { get; set; } = "";
    /// <summary>Die Instanz, die gerade geöffnet wird.</summary>
    protected Guid? Oeffnet { get; private set; }

    /// <summary>Nur Betreiber sehen die Seite.</summary>
    protected virtual bool NurBetreiber => true;

    protected static string L(string de, string en) => Text.L(de, en);

    protected virtual Task LadenAsync() => Task.CompletedTask;

    protected override async Task OnInitializedAsync()
    {
        Konto = await Konten.LadenAsync();
        if (Konto is null)
        {
            Nav.NavigateTo("/anmelden", replace: true);
            return;
        }
        _server = Konto.Server;
        if (NurBetreiber && !Konto.Betreiber)
        {
            Nav.NotFound();
            return;
        }
        await LadenAsync();
    }

    /// <summary>
    /// True, wenn der Aufrufer aufhören muss: abgelaufene Anmeldung, fehlende Rechte, Abbruch oder
    /// ein Fehler, der in Fehler steht.
    /// </summary>
    protected async Task<bool> PruefenAsync<T>(Ergebnis<T> r)
    {
        if (r.Ok)
        {
            Fehler = "";
            return false;
        }
        switch (r.Fehler)
        {
            case "unauthorized":
                await Konten.VergessenAsync();
                Nav.NavigateTo("/anmelden", replace: true);
                break;
            case "forbidden":
                Nav.NotFound();
                break;
            case "abgebrochen":
                break;
            default:
                Fehler = r.Fehler switch
                {
                    "offline" => L("Keine Verbindung zum Server.", "No connection to the server."),
                    "throttled" => L("Zu viele Anfragen. Bitte gleich noch einmal.", "Too many requests. Please try again shortly."),
                    _ => r.Meldung ?? L("Der Server hat einen Fehler gemeldet.", "The server reported an error."),
                };
                break;
        }
        return true;
    }

    /// <summary>Öffnet die Adresse des angemeldeten Servers mit diesem Pfad im Browser.</summary>
    public static async Task PortalAsync(string pfad) => await Verwaltung.ImBrowserAsync(_server + pfad);

    /// <summary>Holt eine Anmelde-Adresse der Instanz und zeigt ihre Verwaltung in der App.</summary>
    protected async Task OeffnenAsync(HubInstanz instanz)
    {
        if (Konto is null || Oeffnet is not null) return;
        Oeffnet = instanz.Id;
        try
        {
            var r = await Client.OeffnenAsync(Konto.Server, Konto.Token, instanz.Id);
            if (await PruefenAsync(r)) return;
            await Verwaltung.InAppAsync(r.Wert.Adresse, instanz);
        }
        finally { Oeffnet = null; }
    }
}
