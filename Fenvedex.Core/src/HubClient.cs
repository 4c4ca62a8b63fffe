/*
 * Calls the hub's JSON API below /_hub/v1 and stores the signed-in account locally. Each public
 * call goes through SendenAsync. It builds server + Pfad + path, adds Accept, Accept-Language and
 * an optional bearer token, and returns an Ergebnis carrying an error code rather than throwing
 * for HTTP, JSON, network or cancellation failures. Adresse reduces user input to a
 * scheme-and-authority origin. Kontospeicher keeps account details in a JSON file and the token in
 * an ITresor, caches the loaded account and raises Geaendert after changes.
 */
namespace Fenvedex.Core;

using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

// Client für das Cockpit des Hubs: Anmeldung, Übersicht, Sprung in eine Instanz,
// Finanzen und Kundenliste des Betriebs.
public sealed class HubClient
{
    private readonly HttpClient _http;
    /// <summary>
    /// The HttpClient comes from outside and is never disposed here.
    /// </summary>
    public HubClient(HttpClient http) => _http = http;

    public const string Pfad = "/_hub/v1";

    /// <summary>
    /// No token is sent, because there is no session yet.
    /// </summary>
    public Task<Ergebnis<HubSitzung>> AnmeldenAsync(string server, string email, string passwort, CancellationToken ct = default)
        => SendenAsync<HubSitzung>(HttpMethod.Post, server, "/anmelden", null, new { Email = email, Passwort = passwort }, ct);

    /// <summary>
    /// The search text is trimmed and URL-escaped; a blank search omits the query string entirely.
    /// </summary>
    public Task<Ergebnis<HubUebersicht>> UebersichtAsync(string server, string token, string suche = null, CancellationToken ct = default)
        => SendenAsync<HubUebersicht>(HttpMethod.Get, server,
            "/uebersicht" + (string.IsNullOrWhiteSpace(suche) ? "" : "?suche=" + Uri.EscapeDataString(suche.Trim())),
            token, null, ct);

    // "Ziel" ist die Seite, auf der der Sprung landen soll.
    public Task<Ergebnis<HubSprung>> OeffnenAsync(string server, string token, Guid instanz, string ziel = null, CancellationToken ct = default)
        => SendenAsync<HubSprung>(HttpMethod.Post, server, "/oeffnen", token, new { Instanz = instanz, Ziel = ziel }, ct);

    public Task<Ergebnis<HubFinanzen>> FinanzenAsync(string server, string token, CancellationToken ct = default)
        => SendenAsync<HubFinanzen>(HttpMethod.Get, server, "/betrieb/finanzen", token, null, ct);

    public Task<Ergebnis<List<HubKunde>>> KundenAsync(string server, string token, string suche = null, CancellationToken ct = default)
        => SendenAsync<List<HubKunde>>(HttpMethod.Get, server,
            "/betrieb/kunden" + (string.IsNullOrWhiteSpace(suche) ? "" : "?suche=" + Uri.EscapeDataString(suche.Trim())), token, null, ct);

    /// <summary>
    /// Escaping keeps an id containing "/" or "?" inside a single path segment.
    /// </summary>
    public Task<Ergebnis<HubKundeDetail>> KundeAsync(string server, string token, string id, CancellationToken ct = default)
        => SendenAsync<HubKundeDetail>(HttpMethod.Get, server, "/betrieb/kunden/" + Uri.EscapeDataString(id), token, null, ct);

    /// <summary>
    /// The empty object makes the request carry a "{}" JSON body. The Ergebnis is discarded, so a
    /// failed sign-out does not surface.
    /// </summary>
    public async Task AbmeldenAsync(string server, string token, CancellationToken ct = default)
        => await SendenAsync<JsonElement>(HttpMethod.Post, server, "/abmelden", token, new { }, ct);

    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive matching when reading.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private async Task<Ergebnis<T>> SendenAsync<T>(HttpMethod methode, string server, string weg, string token, object inhalt, CancellationToken ct)
    {
        try
        {
            // TrimEnd prevents a double slash when the stored server ends in "/".
            using var anfrage = new HttpRequestMessage(methode, server.TrimEnd('/') + Pfad + weg);
            anfrage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            anfrage.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(Text.Sprache));
            if (token is not null)
                anfrage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (inhalt is not null)
                anfrage.Content = JsonContent.Create(inhalt, options: Json);

            using var antwort = await _http.SendAsync(anfrage, ct);
            if (antwort.IsSuccessStatusCode)
            {
                var d = await antwort.Content.ReadFromJsonAsync<T>(Json, ct);
                // A literal JSON null body is reported as a "server" error.
                return d is null ? Ergebnis<T>.Schlecht("server") : Ergebnis<T>.Gut(d);
            }

            FehlerAntwort f = null;
            // Error bodies that are not JSON leave f null, and the status code decides instead.
            try { f = await antwort.Content.ReadFromJsonAsync<FehlerAntwort>(Json, ct); }
            catch (Exception e) when (e is JsonException or NotSupportedException) { /* HTML-Seite, Proxy … */ }

            // An error code sent by the server takes precedence. Otherwise the status maps, for
            // example 429 → "throttled" and 500 → "server".
            string fehler = f?.Error ?? antwort.StatusCode switch
            {
                HttpStatusCode.Unauthorized => "unauthorized",
                HttpStatusCode.Forbidden => "forbidden",
                HttpStatusCode.NotFound => "not_found",
                HttpStatusCode.TooManyRequests => "throttled",
                _ => "server"
            };
            return Ergebnis<T>.Schlecht(fehler, f?.Message);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException or UriFormatException or InvalidOperationException)
        {
            // Ein abgebrochener Abruf ist kein Funkloch (TaskCanceledException erbt von OperationCanceledException).
            return ct.IsCancellationRequested ? Ergebnis<T>.Schlecht("abgebrochen") : Ergebnis<T>.Schlecht("offline");
        }
    }

    /// <summary>
    /// Matches error bodies such as {"error": "...", "message": "..."} through the case-insensitive
    /// Web options.
    /// </summary>
    private sealed record FehlerAntwort(string Error, string Message);

    // Adresse des Hubs aus dem Zeichenfeld: der Hub spricht HTTPS.
    public static string Adresse(string eingabe)
    {
        var a = (eingabe ?? "").Trim().TrimEnd('/');
        if (a.Length == 0) return null;
        // A scheme is added only when none is given; local hosts get plain HTTP.
        if (!a.Contains("://", StringComparison.Ordinal))
            a = (IstLokal(a) ? "http://" : "https://") + a;
        if (!Uri.TryCreate(a, UriKind.Absolute, out var u) || u.Host.Length == 0 || u.UserInfo.Length > 0
            || (u.Scheme != Uri.UriSchemeHttps && !(u.Scheme == Uri.UriSchemeHttp && IstLokal(u.Host)))) return null;
        return u.GetLeftPart(UriPartial.Authority);
    }

    // s is a host or an address without scheme; only the whole host name counts, not its start.
    private static bool IstLokal(string s)
        => s.Split(':', '/', '?', '#')[0] is var h && (h.Equals("localhost", StringComparison.OrdinalIgnoreCase) || h == "127.0.0.1");
}

// Aktive Anmeldung: Server, Konto und Schlüssel, wie der Ort sie getrennt hält.
public sealed record Angemeldet(string Server, string Name, string Email, bool Betreiber)
{
    // Der Schlüssel gehört in den Tresor, nicht in die klartextlesbare Kontodatei.
    [JsonIgnore] public string Token { get; init; } = "";
}

/// <summary>
/// The file holds server, name, e-mail and the Betreiber flag. The token lives in the tresor under
/// one fixed key, so only one session is kept at a time.
/// </summary>
public sealed class Kontospeicher
{
    private readonly string _pfad;
    private readonly ITresor _tresor;
    public Kontospeicher(string pfad, ITresor tresor) { _pfad = pfad; _tresor = tresor; }

    private const string TokenSchluessel = "fenvedex:token";

    public const string StandardServer = "https://fenvedex.com";

    public event Action Geaendert;
    private Angemeldet _konto;
    /// <summary>
    /// Once set, LadenAsync returns the cached account, even when it is null, without reading the
    /// disk again.
    /// </summary>
    private bool _geladen;

    public async Task<Angemeldet> LadenAsync()
    {
        if (_geladen) return _konto;
        _geladen = true;
        try
        {
            if (File.Exists(_pfad))
            {
                var k = JsonSerializer.Deserialize<Angemeldet>(await File.ReadAllTextAsync(_pfad));
                // An account is restored only if the tresor also returns a non-empty token.
                // Otherwise the result is null, but the file stays for Vorschlag.
                if (k is not null && await _tresor.LesenAsync(TokenSchluessel) is { Length: > 0 } t)
                    _konto = k with { Token = t };
            }
        }
        catch (Exception e) when (e is IOException or JsonException or UnauthorizedAccessException) { _konto = null; }
        return _konto;
    }

    /// <summary>
    /// The token is written to the tresor before the file. If either write throws, the cache and
    /// the event are left unchanged.
    /// </summary>
    public async Task<Angemeldet> MerkenAsync(string server, HubSitzung s)
    {
        var k = new Angemeldet(server, s.Konto.Name, s.Konto.Email, s.Konto.Betreiber) { Token = s.Token };
        await _tresor.SchreibenAsync(TokenSchluessel, s.Token);
        await SchreibenAsync(k);
        _konto = k;
        _geladen = true;
        Geaendert?.Invoke();
        return k;
    }

    /// <summary>
    /// Record equality also compares Token, which is unchanged here. So identical account data
    /// causes no write and no event.
    /// </summary>
    public async Task AktualisierenAsync(HubKonto konto)
    {
        if (_konto is null) return;
        var k = _konto with { Name = konto.Name, Email = konto.Email, Betreiber = konto.Betreiber };
        if (k == _konto) return;
        _konto = k;
        await SchreibenAsync(k);
        Geaendert?.Invoke();
    }

    // Der Schlüssel geht mit dem Abmelden.
    public async Task VergessenAsync()
    {
        // Rewriting the last account keeps server and e-mail for Vorschlag. Token is JsonIgnore
        // and never reaches the file.
        _tresor.Entfernen(TokenSchluessel);
        if (_konto is not null) await SchreibenAsync(_konto);
        _konto = null;
        Geaendert?.Invoke();
    }

    // Der letzte Server, die letzte E-Mail: ein Wort für den Wiedereinstieg, mehr nicht.
    public (string Server, string Email) Vorschlag()
    {
        // Reads the file synchronously and independently of the cache; any failure falls back to
        // StandardServer with an empty e-mail.
        try
        {
            if (File.Exists(_pfad) && JsonSerializer.Deserialize<Angemeldet>(File.ReadAllText(_pfad)) is { } k)
                return (k.Server, k.Email);
        }
        catch (Exception e) when (e is IOException or JsonException or UnauthorizedAccessException) { }
        return (StandardServer, "");
    }

    /// <summary>
    /// The file is written to a .tmp copy and then moved over the target with overwrite. An
    /// interrupted write then leaves the previous file rather than a truncated one.
    /// </summary>
    private async Task SchreibenAsync(Angemeldet k)
    {
        // GetFullPath lets a bare relative file name still yield a directory to create.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_pfad)));
        var tmp = _pfad + ".tmp";
        await File.WriteAllTextAsync(tmp, JsonSerializer.Serialize(k));
        File.Move(tmp, _pfad, true);
    }
}

// Marke des Ortes: Name, Kachel, Markenfarben und Beschreibung; das Symbol liegt unter marken/{code}/.
public sealed record Marke(string Code, string Name, string Kachel, string Primaer, string Hell, string Beschreibung)
{
    /// <summary>
    /// Built directly from Code without escaping, e.g. Code "nord" → "marken/nord/symbol.svg".
    /// </summary>
    public string Symbol => "marken/" + Code + "/symbol.svg";
}
