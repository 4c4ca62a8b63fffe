/*
 * Test scaffolding for the app's services. Hub is an HttpMessageHandler that records every request
 * and answers it with a function the test supplies, and Tresor keeps secrets in memory. SeitenTest
 * is a bUnit context wired like the app, with HubClient sending through that Hub and a
 * Kontospeicher in a fresh temporary folder. Tests run one at a time, which matters because every
 * SeitenTest sets the shared Text.Sprache.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Bunit;
using Fenvedex.App;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fenvedex.Tests;

/// <summary>Der Hub des Tests: beantwortet jede Anfrage mit der Funktion des Tests.</summary>
public sealed class Hub(Func<HttpRequestMessage, HttpResponseMessage> antwort) : HttpMessageHandler
{
    /// <summary>
    /// Settable, so a test can change the replies between steps.
    /// </summary>
    public Func<HttpRequestMessage, HttpResponseMessage> Antwort { get; set; } = antwort;
    /// <summary>
    /// Weg is path plus query. Token is the Authorization parameter, or null without that header.
    /// Inhalt is empty when there is no body.
    /// </summary>
    public List<(HttpMethod Methode, string Weg, string? Token, string Inhalt)> Anfragen { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage r, CancellationToken ct)
    {
        // The request is recorded before Antwort runs, so it is logged even when Antwort throws,
        // as in the offline test.
        Anfragen.Add((r.Method, r.RequestUri!.PathAndQuery, r.Headers.Authorization?.Parameter,
            r.Content is null ? "" : await r.Content.ReadAsStringAsync(ct)));
        return Antwort(r);
    }

    /// <summary>
    /// Uses web JSON defaults (camelCase). Json(null) sends the body null, which HubClient reports
    /// as "server".
    /// </summary>
    public static HttpResponseMessage Json(object? wert, HttpStatusCode status = HttpStatusCode.OK)
        => new(status) { Content = JsonContent.Create(wert, options: new JsonSerializerOptions(JsonSerializerDefaults.Web)) };

    /// <summary>
    /// Same error shape as the hub's answers: a JSON object with error and message.
    /// </summary>
    public static HttpResponseMessage Fehler(HttpStatusCode status, string code, string meldung = "")
        => Json(new { error = code, message = meldung }, status);
}

sealed class Tresor : ITresor
{
    readonly Dictionary<string, string> _werte = new();
    public Task<string?> LesenAsync(string schluessel) => Task.FromResult(_werte.GetValueOrDefault(schluessel));
    public Task SchreibenAsync(string schluessel, string wert) { _werte[schluessel] = wert; return Task.CompletedTask; }
    public void Entfernen(string schluessel) => _werte.Remove(schluessel);
}

/// <summary>Die Dienste, wie MauiProgram sie verbindet, mit dem Hub des Tests statt des Netzes.</summary>
public abstract class SeitenTest : BunitContext, IAsyncLifetime
{
    protected const string Server = "https://hub.test";
    /// <summary>
    /// A new Guid per test instance keeps stored accounts from leaking between tests.
    /// </summary>
    protected readonly Kontospeicher Konten = new(Path.Combine(Path.GetTempPath(), "fenvedex-" + Guid.NewGuid(), "konto.json"), new Tresor());
    /// <summary>
    /// The default reply is JSON null, so a test that sets no Antwort gets a "server" error from
    /// every call.
    /// </summary>
    protected readonly Hub Hub = new(_ => Hub.Json(null));

    protected SeitenTest()
    {
        Text.Sprache = "de";
        // In loose mode, JS calls the test did not set up return defaults instead of throwing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        // Every page request goes through the same Hub, so tests can inspect Hub.Anfragen.
        Services.AddSingleton(_ => new HubClient(new HttpClient(Hub)));
        Services.AddSingleton(Konten);
        Services.AddSingleton<Verwaltung>();
        // Rendered once, so MudBlazor dialogs and menus have a popover provider to render into.
        Render<MudPopoverProvider>();
    }

    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    /// <summary>
    /// Stores a session with token "t1" for Server. The betreiber argument decides whether the
    /// account has operator rights.
    /// </summary>
    protected Task AnmeldenAsync(bool betreiber = true)
        => Konten.MerkenAsync(Server, new HubSitzung("t1", new HubKonto("Olga Ort", "olga@hub.test", betreiber)));

    protected static HubKunde Kunde(string id, string name, long umsatz, long mrr, DateTime seit, string ort = "")
        => new(id, id + "@kunde.test", name, "", ort, "AT", seit, 1, mrr > 0 ? 1 : 0, 0, mrr, umsatz, null, Array.Empty<string>(), false, false);
}
