/*
 * Formats amounts, percentages, dates and counts for the operations section, and filters and
 * orders customer lists. The culture comes from Text.Sprache: "de" gives de-DE and anything else
 * gives en-IE. Amounts stay long cents until formatting. Filtern and Sortieren return deferred
 * LINQ sequences, so the source is only enumerated when the result is.
 */
namespace Fenvedex.Core;

using System.Globalization;

// Reine Darstellungslogik für den Betriebs-Abschnitt des Cockpits: Geld, Prozente,
// Daten, Lizenzstatus sowie Suchen und Sortieren der Kundenliste.
// Werte bleiben Ganzzahlen in der Einheit des Buchs (Cent).
public static class Betrieb {
    /// <summary>
    /// Read on every access, so a language switch takes effect on the next format call.
    /// </summary>
    private static CultureInfo Kultur
        => Text.Sprache == "de" ? CultureInfo.GetCultureInfo("de-DE") : CultureInfo.GetCultureInfo("en-IE");

    /// <summary>
    /// The division is done in decimal, so 12345 cents becomes 123.45; with ganz the C0 format
    /// drops the cents.
    /// </summary>
    public static string Euro(long cent, bool ganz = false)
        => ((decimal)cent / 100).ToString(ganz ? "C0" : "C2", Kultur);

    /// <summary>
    /// Example: jetzt 150 and vorher 120 give 30 * 100 / 120 = 25. jetzt 101 and vorher 200 give
    /// -49.5, which rounds away from zero to -50.
    /// </summary>
    public static int? Prozent(long jetzt, long vorher)
        // Nur zu einer Vorperiode mit Betrag — 0 und Gutschriften ergeben keinen Satz (ehrlich „—").
        => vorher > 0 ? (int)Math.Round((jetzt - vorher) * 100m / vorher, MidpointRounding.AwayFromZero) : null;

    /// <summary>
    /// A rise is shown as "+25 %", a fall with the typographic minus as "−50 %", and no change as
    /// "±0 %". Without a rate the result is an empty string.
    /// </summary>
    public static string ProzentText(long jetzt, long vorher)
        => Prozent(jetzt, vorher) is { } p
            ? p > 0 ? "+" + p + " %" : p < 0 ? "−" + -p + " %" : "±0 %"
            : "";

    public static string Datum(DateTime utc)
    {
        // ToLocalTime leaves a Local value unchanged and treats an Unspecified value as UTC.
        var ort = utc.ToLocalTime();
        // Deutsch tag.monat.jahr, sonst sortierbar 2026-07-21.
        return ort.ToString(Text.Sprache == "de" ? "dd.MM.yyyy" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    public static string Datum(DateTime? utc) => utc is { } d ? Datum(d) : "–";

    public static string Zahl(int n) => n.ToString("N0", Kultur);

    /// <summary>
    /// Math.Round on decimal rounds half to even. So 3 of 8 gives 37.5 → "38 %", while 1 of 8 gives
    /// 12.5 → "12 %". Zero started avoids the division and shows "–".
    /// </summary>
    public static string Umwandlung(int gestartet, int umgewandelt)
        => gestartet is 0 ? "–" : $"{Zahl(umgewandelt)} / {Zahl(gestartet)} ({Math.Round((decimal)umgewandelt * 100 / gestartet)} %)";

    /// <summary>
    /// Case order matters: a past Bis is checked before Test, so an expired trial shows as expired.
    /// Unknown status strings are returned unchanged.
    /// </summary>
    public static string LizenzStatus(HubLizenz l, DateTime jetztUtc)
        => l.Status switch
        {
            "active" when l.Bis is { } bis && bis < jetztUtc => Text.L("abgelaufen", "expired"),
            "active" when l.Test => Text.L("Testphase", "Trial"),
            "active" => Text.L("aktiv", "active"),
            "revoked" => Text.L("gesperrt", "revoked"),
            "expired" => Text.L("abgelaufen", "expired"),
            _ => l.Status
        };

    // Jedes Suchwort muss in E-Mail, Name, Firma, Ort, Land oder einer weiteren E-Mail vorkommen.
    public static IEnumerable<HubKunde> Filtern(IEnumerable<HubKunde> liste, string suche)
    {
        // Only spaces separate words. A null or blank search returns the list untouched.
        var woerter = (suche ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (woerter.Length == 0) return liste;
        return liste.Where(k =>
        {
            // Null fields become empty text. Search words never contain a space, so a match cannot
            // span two fields.
            string heu = $"{k.Email} {k.Name} {k.Firma} {k.Ort} {k.Land} {string.Join(' ', k.WeitereEmails ?? Array.Empty<string>())}";
            return woerter.All(w => heu.Contains(w, StringComparison.OrdinalIgnoreCase));
        });
    }

    /// <summary>
    /// The default arm covers Umsatz and any undefined enum value: revenue first, then MRR as
    /// tie-breaker.
    /// </summary>
    public static IEnumerable<HubKunde> Sortieren(IEnumerable<HubKunde> liste, Sortierung s) => s switch
    {
        Sortierung.Mrr => liste.OrderByDescending(k => k.Mrr).ThenByDescending(k => k.Umsatz),
        Sortierung.Neu => liste.OrderByDescending(k => k.Seit),
        Sortierung.Name => liste.OrderBy(k => k.Anzeige, StringComparer.CurrentCultureIgnoreCase),
        _ => liste.OrderByDescending(k => k.Umsatz).ThenByDescending(k => k.Mrr)
    };

    /// <summary>
    /// Umsatz is 0, so default(Sortierung) sorts by revenue.
    /// </summary>
    public enum Sortierung { Umsatz, Mrr, Neu, Name }
}
