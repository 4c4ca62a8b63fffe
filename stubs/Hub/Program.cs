// Ersatz für den Hub-Server, der hier nicht zu haben ist: ein kleines ASP.NET-Core-Programm mit der
// Schnittstelle unter /_hub/v1, die HubClient anspricht, auf 127.0.0.1 (Einstellung "Port", sonst 5141).
// Seine Daten stehen in hub.json daneben (Einstellung "Daten"); Datumsangaben dort sind Tage relativ
// zum Start. Jede Antwort wird aus diesen Daten berechnet; Sitzungen und Fehlversuche leben im Speicher.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenvedex.Core;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
app.Urls.Add("http://127.0.0.1:" + (app.Configuration["Port"] ?? "5141"));

var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new TageAbHeute(DateTime.UtcNow) } };
var daten = JsonSerializer.Deserialize<Daten>(File.ReadAllText(app.Configuration["Daten"] ?? Path.Combine(AppContext.BaseDirectory, "hub.json")), json)!;
var sitzungen = new ConcurrentDictionary<string, Konto>();
var fehlversuche = new ConcurrentDictionary<string, int>();

static IResult Fehler(int status, string code, string meldung) => Results.Json(new { error = code, message = meldung }, statusCode: status);
static string L(HttpContext c, string de, string en) => c.Request.Headers.AcceptLanguage.ToString().StartsWith("de") ? de : en;
static string Neu() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
static string Code(string produkt) => Marken.Fuer(produkt.Split('-')[0]).Code;
static bool Aktiv(Lizenz l, DateTime jetzt) => l.Status == "active" && (l.Bis is null || l.Bis >= jetzt);
static bool Bezahlt(Lizenz l, DateTime jetzt) => Aktiv(l, jetzt) && !l.Test && l.Monatlich > 0;

// Kunden sind Konten, die weder Betreiber noch Testkonten sind.
var kundenIds = daten.Konten.Where(k => !k.Betreiber && !k.Test).Select(k => k.Id).ToHashSet();
bool IstKunde(string id) => kundenIds.Contains(id);
Konto? KontoVon(string id) => daten.Konten.FirstOrDefault(k => k.Id == id);
HubInstanz Sicht(Instanz i, string rolle)
    => new(i.Id, i.Name, i.Kurzname, i.Produkt, i.ProduktName, rolle, KontoVon(i.Inhaber)?.Name!, i.Gesperrt, i.Anzahl, i.Naechster!);

HubKunde Kunde(Konto k, DateTime jetzt)
{
    var lizenzen = daten.Lizenzen.Where(l => l.Konto == k.Id).ToList();
    var zahlungen = daten.Zahlungen.Where(z => z.Konto == k.Id).ToList();
    return new(k.Id, k.Email, k.Name, k.Firma, k.Ort, k.Land, k.Seit,
        daten.Instanzen.Count(i => i.Inhaber == k.Id),
        lizenzen.Count(l => Bezahlt(l, jetzt)), lizenzen.Count(l => Aktiv(l, jetzt) && l.Test),
        lizenzen.Where(l => Bezahlt(l, jetzt)).Sum(l => l.Monatlich), zahlungen.Sum(z => z.Betrag),
        zahlungen.Count > 0 ? zahlungen.Max(z => z.Bezahlt) : null, k.WeitereEmails, k.Betreiber, k.Test);
}

HubZahlung Zahlung(Zahlung z) => new(z.Konto, Kunde(KontoVon(z.Konto)!, DateTime.UtcNow).Anzeige, z.Text, z.Betrag, z.Bezahlt, z.Rechnung);

var api = app.MapGroup(HubClient.Pfad);

api.MapPost("/anmelden", (AnmeldenAnfrage a, HttpContext c) =>
{
    var k = daten.Konten.FirstOrDefault(k => string.Equals(k.Email, a.Email?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (k is null)
        return Fehler(401, "unauthorized", L(c, "E-Mail oder Passwort stimmt nicht.", "Email or password is wrong."));
    if (k.Passwort is null || k.Passwort != a.Passwort)
        return fehlversuche.AddOrUpdate(k.Id, 1, (_, n) => n + 1) >= 5
            ? Fehler(429, "throttled", L(c, "Zu viele Versuche.", "Too many attempts."))
            : Fehler(401, "unauthorized", L(c, "E-Mail oder Passwort stimmt nicht.", "Email or password is wrong."));
    fehlversuche.TryRemove(k.Id, out _);
    if (!k.Bestaetigt)
        return Fehler(403, "forbidden", L(c, "Die E-Mail-Adresse ist noch nicht bestätigt.", "The email address is not confirmed yet."));
    var token = Neu();
    sitzungen[token] = k;
    return Results.Ok(new HubSitzung(token, new HubKonto(k.Name, k.Email, k.Betreiber)));
});

// Alles andere braucht eine gültige Sitzung; /betrieb zusätzlich einen Betreiber.
var angemeldet = api.MapGroup("").AddEndpointFilter(async (f, next) =>
{
    var h = f.HttpContext.Request.Headers.Authorization.ToString();
    if (!h.StartsWith("Bearer ") || !sitzungen.TryGetValue(h[7..], out var k))
        return Fehler(401, "unauthorized", L(f.HttpContext, "Bitte neu anmelden.", "Please sign in again."));
    f.HttpContext.Items["konto"] = k;
    return await next(f);
});
static Konto Wer(HttpContext c) => (Konto)c.Items["konto"]!;

angemeldet.MapPost("/abmelden", (HttpContext c) =>
{
    sitzungen.TryRemove(c.Request.Headers.Authorization.ToString()[7..], out _);
    return Results.Ok(new { });
});

angemeldet.MapGet("/uebersicht", (string? suche, HttpContext c) =>
{
    var k = Wer(c);
    var eigene = daten.Instanzen.Where(i => i.Rollen.ContainsKey(k.Id)).Select(i => Sicht(i, i.Rollen[k.Id])).ToList();
    var woerter = (suche ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var treffer = !k.Betreiber || woerter.Length == 0 ? new List<Instanz>() : daten.Instanzen
        .Where(i => !i.Rollen.ContainsKey(k.Id))
        .Where(i =>
        {
            var inhaber = KontoVon(i.Inhaber);
            var heu = string.Join(' ', i.Name, i.Kurzname, i.Produkt, i.ProduktName, inhaber?.Name, inhaber?.Firma, inhaber?.Email);
            return woerter.All(w => heu.Contains(w, StringComparison.OrdinalIgnoreCase));
        })
        .OrderBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
    return Results.Ok(new HubUebersicht(new HubKonto(k.Name, k.Email, k.Betreiber), eigene,
        treffer.Take(20).Select(i => Sicht(i, "betreiber")).ToList(), treffer.Count));
});

angemeldet.MapPost("/oeffnen", (OeffnenAnfrage a, HttpContext c) =>
{
    var k = Wer(c);
    var i = daten.Instanzen.FirstOrDefault(i => i.Id == a.Instanz);
    if (i is null)
        return Fehler(404, "not_found", L(c, "Diese Instanz gibt es nicht.", "This instance does not exist."));
    if (!i.Rollen.ContainsKey(k.Id) && !k.Betreiber)
        return Fehler(403, "forbidden", L(c, "Kein Zugang zu dieser Instanz.", "No access to this instance."));
    app.Logger.LogInformation("Öffnen: {Instanz} für {Email}", i.Name, k.Email);
    return Results.Ok(new HubSprung($"https://{i.Kurzname}.{Code(i.Produkt)}.example/konto/sso?t={Neu()}"
        + (string.IsNullOrEmpty(a.Ziel) ? "" : "&ziel=" + Uri.EscapeDataString(a.Ziel))));
});

var betrieb = angemeldet.MapGroup("/betrieb").AddEndpointFilter(async (f, next) => Wer(f.HttpContext).Betreiber
    ? await next(f)
    : Fehler(403, "forbidden", L(f.HttpContext, "Nur für Betreiber.", "Operators only.")));

betrieb.MapGet("/kunden", (string? suche) =>
{
    var jetzt = DateTime.UtcNow;
    return Results.Ok(Betrieb.Filtern(daten.Konten.Where(k => IstKunde(k.Id)).Select(k => Kunde(k, jetzt)), suche!).ToList());
});

betrieb.MapGet("/kunden/{id}", (string id, HttpContext c) =>
{
    if (KontoVon(id) is not { } k)
        return Fehler(404, "not_found", L(c, "Diesen Kunden gibt es nicht.", "This customer does not exist."));
    return Results.Ok(new HubKundeDetail(Kunde(k, DateTime.UtcNow),
        daten.Instanzen.Where(i => i.Inhaber == id).Select(i => Sicht(i, "owner")).ToList(),
        daten.Lizenzen.Where(l => l.Konto == id).Select(l => new HubLizenz(l.Produkt, l.ProduktName, l.Status, l.Test, l.Ausgestellt, l.Bis)).ToList(),
        daten.Zahlungen.Where(z => z.Konto == id).OrderByDescending(z => z.Bezahlt).Select(Zahlung).ToList()));
});

betrieb.MapGet("/finanzen", (HttpContext c) =>
{
    var jetzt = DateTime.UtcNow;
    var kultur = CultureInfo.GetCultureInfo(L(c, "de-DE", "en-GB"));
    var kunden = daten.Konten.Where(k => IstKunde(k.Id)).ToList();
    var lizenzen = daten.Lizenzen.Where(l => IstKunde(l.Konto)).ToList();
    var zahlungen = daten.Zahlungen.Where(z => IstKunde(z.Konto)).ToList();
    var instanzen = daten.Instanzen.Where(i => IstKunde(i.Inhaber)).ToList();
    var abos = lizenzen.Where(l => Bezahlt(l, jetzt)).ToList();
    var monat = new DateTime(jetzt.Year, jetzt.Month, 1, 0, 0, 0, DateTimeKind.Utc);
    var jahr = new DateTime(jetzt.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    long Umsatz(IEnumerable<Zahlung> z, DateTime von, DateTime bis) => z.Where(x => x.Bezahlt >= von && x.Bezahlt < bis).Sum(x => x.Betrag);
    var anstehend = abos.Where(l => l.Bis > jetzt && l.Bis <= jetzt.AddDays(30)).OrderBy(l => l.Bis)
        .Select(l => new HubVerlaengerung(l.Konto, Kunde(KontoVon(l.Konto)!, jetzt).Anzeige, l.ProduktName, l.Bis!.Value, l.Monatlich)).ToList();
    var mrr = abos.Sum(l => l.Monatlich);
    var zahlend = abos.Select(l => l.Konto).Distinct().Count();

    return Results.Ok(new HubFinanzen(
        mrr, 12 * mrr, zahlend > 0 ? mrr / zahlend : 0,
        Umsatz(zahlungen, monat, DateTime.MaxValue), Umsatz(zahlungen, monat.AddMonths(-1), monat),
        Umsatz(zahlungen, jahr, DateTime.MaxValue), Umsatz(zahlungen, jahr.AddYears(-1), jahr), zahlungen.Sum(z => z.Betrag),
        anstehend.Sum(v => v.Betrag),
        kunden.Count, kunden.Count(k => k.Seit >= jetzt.AddDays(-30)), zahlend,
        abos.Count, lizenzen.Count(l => Aktiv(l, jetzt) && l.Test),
        lizenzen.Count(l => l.Test || l.AusTest), lizenzen.Count(l => l.AusTest && !l.Test),
        lizenzen.Count(l => !l.Test && l.Bis >= jetzt.AddDays(-30) && l.Bis < jetzt),
        instanzen.Count,
        daten.Bestellungen.Count(b => IstKunde(b.Konto) && b.Offen && b.Erstellt < jetzt.AddHours(-1)),
        Enumerable.Range(0, 12).Select(n => monat.AddMonths(n - 11)).Select(m => new HubMonat(
            m.ToString("MMM yy", kultur), Umsatz(zahlungen, m, m.AddMonths(1)),
            kunden.Count(k => k.Seit >= m && k.Seit < m.AddMonths(1)))).ToList(),
        zahlungen.Select(z => Code(z.Produkt)).Concat(lizenzen.Select(l => Code(l.Produkt))).Concat(instanzen.Select(i => Code(i.Produkt)))
            .Distinct().OrderBy(Marken.Rang).ThenBy(p => p, StringComparer.Ordinal)
            .Select(p =>
            {
                var zp = zahlungen.Where(z => Code(z.Produkt) == p).ToList();
                var ap = abos.Where(l => Code(l.Produkt) == p).ToList();
                return new HubProduktZahlen(p, Umsatz(zp, monat, DateTime.MaxValue), Umsatz(zp, jahr, DateTime.MaxValue),
                    zp.Sum(z => z.Betrag), ap.Sum(l => l.Monatlich), ap.Count,
                    lizenzen.Count(l => Code(l.Produkt) == p && Aktiv(l, jetzt) && l.Test),
                    instanzen.Count(i => Code(i.Produkt) == p));
            }).ToList(),
        anstehend,
        zahlungen.OrderByDescending(z => z.Bezahlt).Take(10).Select(Zahlung).ToList()));
});

app.Run();

record AnmeldenAnfrage(string? Email, string? Passwort);
record OeffnenAnfrage(Guid Instanz, string? Ziel);
record Konto(string Id, string Email, string Passwort, string Name, string Firma, string Ort, string Land, DateTime Seit,
    bool Betreiber, bool Test, bool Bestaetigt, string[] WeitereEmails);
record Instanz(Guid Id, string Name, string Kurzname, string Produkt, string ProduktName, string Inhaber,
    Dictionary<string, string> Rollen, bool Gesperrt, int Anzahl, HubEintrag? Naechster);
record Lizenz(string Konto, string Produkt, string ProduktName, string Status, bool Test, DateTime Ausgestellt, DateTime? Bis,
    long Monatlich, bool AusTest);
record Zahlung(string Konto, string Produkt, string Text, long Betrag, DateTime Bezahlt, string Rechnung);
record Bestellung(string Konto, DateTime Erstellt, bool Offen);
record Daten(Konto[] Konten, Instanz[] Instanzen, Lizenz[] Lizenzen, Zahlung[] Zahlungen, Bestellung[] Bestellungen);

// Datumsangaben in hub.json: Tage relativ zum Start, damit Monats-, Jahres- und 30-Tage-Zahlen gefüllt bleiben.
sealed class TageAbHeute(DateTime heute) : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => heute.AddDays(r.GetDouble());
    public override void Write(Utf8JsonWriter w, DateTime wert, JsonSerializerOptions o) => w.WriteStringValue(wert);
}
