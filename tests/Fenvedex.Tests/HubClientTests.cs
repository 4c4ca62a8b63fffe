/*
 * Exercises HubClient against the recording Hub. It checks the shape of requests (path under
 * /_hub/v1, camelCase JSON body, bearer token, trimmed and escaped search) and how status codes,
 * error codes, a null body, network exceptions and cancellation become Ergebnis.Fehler. It also
 * checks which server addresses Adresse accepts.
 */
using System.Net;

namespace Fenvedex.Tests;

public class HubClientTests
{
    [Fact]
    public async Task Anmelden_schickt_Daten_an_den_Pfad_und_liest_die_Sitzung()
    {
        var hub = new Hub(_ => Hub.Json(new HubSitzung("tok", new HubKonto("Ann", "ann@x.test", true))));
        // The trailing slash of the server is dropped, so the path has no double slash.
        var r = await new HubClient(new HttpClient(hub)).AnmeldenAsync("https://hub.test/", "ann@x.test", "geheim");

        Assert.True(r.Ok);
        Assert.Equal("tok", r.Wert.Token);
        Assert.True(r.Wert.Konto.Betreiber);
        var (methode, weg, token, inhalt) = Assert.Single(hub.Anfragen);
        Assert.Equal(HttpMethod.Post, methode);
        Assert.Equal("/_hub/v1/anmelden", weg);
        // Sign-in sends no bearer token.
        Assert.Null(token);
        Assert.Equal("{\"email\":\"ann@x.test\",\"passwort\":\"geheim\"}", inhalt);
    }

    [Fact]
    public async Task Suche_und_Schluessel_gehen_mit()
    {
        var hub = new Hub(_ => Hub.Json(new List<HubKunde>()));
        // The search is trimmed and URL-encoded: " a&b " becomes a%26b.
        var r = await new HubClient(new HttpClient(hub)).KundenAsync("https://hub.test", "tok", " a&b ");

        Assert.True(r.Ok);
        Assert.Equal("/_hub/v1/betrieb/kunden?suche=a%26b", hub.Anfragen[0].Weg);
        Assert.Equal("tok", hub.Anfragen[0].Token);
    }

    /// <summary>
    /// Without a server code the status decides: 401, 403, 404 and 429 map to named codes, and
    /// other statuses such as 502 map to "server". A JSON error code is taken as is, and its
    /// message becomes Meldung.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, null, "unauthorized", null)]
    [InlineData(HttpStatusCode.Forbidden, null, "forbidden", null)]
    [InlineData(HttpStatusCode.NotFound, null, "not_found", null)]
    [InlineData(HttpStatusCode.TooManyRequests, null, "throttled", null)]
    [InlineData(HttpStatusCode.BadGateway, null, "server", null)]
    [InlineData(HttpStatusCode.BadRequest, "invalid_input", "invalid_input", "Bitte prüfen")]
    public async Task Fehler_werden_nach_Code_oder_Status_zugeordnet(HttpStatusCode status, string? code, string erwartet, string? meldung)
    {
        // Ohne Code des Servers kommt eine HTML-Seite, wie von einem Proxy.
        var hub = new Hub(_ => code is null
            ? new HttpResponseMessage(status) { Content = new StringContent("<html>Fehler</html>") }
            : Hub.Fehler(status, code, meldung!));
        var r = await new HubClient(new HttpClient(hub)).FinanzenAsync("https://hub.test", "tok");

        Assert.False(r.Ok);
        Assert.Equal(erwartet, r.Fehler);
        // With an HTML body, Meldung stays null.
        Assert.Equal(meldung, r.Meldung);
    }

    [Fact]
    public async Task Null_als_Antwort_ist_ein_Serverfehler()
    {
        // A 200 answer whose body is null counts as "server", not as success.
        var r = await new HubClient(new HttpClient(new Hub(_ => Hub.Json(null)))).UebersichtAsync("https://hub.test", "tok");
        Assert.Equal("server", r.Fehler);
    }

    [Fact]
    public async Task Ohne_Netz_offline_und_nach_Abbruch_abgebrochen()
    {
        // An HttpRequestException from the handler becomes "offline".
        var client = new HubClient(new HttpClient(new Hub(_ => throw new HttpRequestException("kein Netz"))));
        Assert.Equal("offline", (await client.UebersichtAsync("https://hub.test", "tok")).Fehler);

        using var abbruch = new CancellationTokenSource();
        abbruch.Cancel();
        // The token is cancelled before the call, so the result is "abgebrochen" even though the
        // handler would answer.
        var r = await new HubClient(new HttpClient(new Hub(_ => Hub.Json(1)))).UebersichtAsync("https://hub.test", "tok", null, abbruch.Token);
        Assert.Equal("abgebrochen", r.Fehler);
    }

    [Theory]
    [InlineData("fenvedex.com", "https://fenvedex.com")]
    [InlineData(" https://hub.example:8443/pfad?x=1 ", "https://hub.example:8443")]
    [InlineData("localhost:5141", "http://localhost:5141")]
    [InlineData("http://127.0.0.1:5141/", "http://127.0.0.1:5141")]
    [InlineData("http://example.org", null)]
    [InlineData("localhost.example.org:5141", "https://localhost.example.org:5141")]
    [InlineData("http://127.0.0.1.example.org", null)]
    [InlineData("https://nutzer:pw@hub.example", null)]
    [InlineData("   ", null)]
    [InlineData("ftp://hub.example", null)]
    public void Adresse_laesst_nur_HTTPS_oder_lokales_HTTP_zu(string eingabe, string? erwartet)
        => Assert.Equal(erwartet, HubClient.Adresse(eingabe));
}
