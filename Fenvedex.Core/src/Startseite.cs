/*
 * Prepares hub instances for the start page: live search, grouping by brand, and localized labels
 * for roles, counts and date ranges. Gruppieren can keep a single brand, compared after resolving
 * through Marken.Fuer, so a contract141 filter also keeps desk141 instances. It folds desk141 into
 * contract141 and orders groups by Marken.Rang, then by ordinal code. Within a group it orders
 * instances by Gesperrt, then by name ignoring case under the current culture. Labels follow
 * Text.Sprache at the moment they are built.
 */
namespace Fenvedex.Core;

/// <summary>
/// One start-page section: a brand together with its instances, already sorted by Gruppieren.
/// </summary>
public sealed record Gruppe(Marke Marke, IReadOnlyList<HubInstanz> Instanzen);

public static class Startseite
{
    /// <summary>Live-Suche: alle eingegebenen Wörter müssen in der Instanz vorkommen (ohne Groß/Klein).</summary>
    public static IEnumerable<HubInstanz> Filtern(IEnumerable<HubInstanz> liste, string suche)
    {
        // A null search is treated as empty. Splitting on spaces drops empty pieces, so "  gym
        // trainer " yields two words.
        var woerter = (suche ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // No words means no filtering: the input sequence is returned unchanged.
        if (woerter.Length == 0) return liste;
        // Deferred LINQ: the test runs on enumeration, so the role text uses whichever language is
        // current at that time.
        return liste.Where(i =>
        {
            // The haystack joins names, product code, product name, brand description and
            // localized role text. For example, "Vereine" finds every gym141 instance, and in
            // German "Trainer" finds trainer roles.
            var heu = string.Join(' ', i.Name, i.Kurzname, i.Produkt, i.ProduktName,
                Marken.Fuer(i.Produkt).Beschreibung, RolleText(i.Rolle), i.Inhaber ?? "");
            // Every word must occur somewhere as a case-insensitive substring, in any order;
            // "gym141 coach" needs both words.
            return woerter.All(w => heu.Contains(w, StringComparison.OrdinalIgnoreCase));
        });
    }

    /// <summary>Instanzen nach Produkt gruppiert (Desk141 zu Contract141), Produkte in Marken-Reihenfolge.</summary>
    public static IReadOnlyList<Gruppe> Gruppieren(IEnumerable<HubInstanz> liste, string? produkt = null)
        => liste
            .Where(i => produkt is null || Marken.Fuer(i.Produkt).Code == produkt)
            .GroupBy(i => i.Produkt == "desk141" ? "contract141" : i.Produkt)
            .OrderBy(g => Marken.Rang(g.Key))
            .ThenBy(g => g.Key, StringComparer.Ordinal)
            .Select(g => new Gruppe(Marken.Fuer(g.Key),
                g.OrderBy(i => i.Gesperrt).ThenBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase).ToList()))
            .ToList();

    /// <summary>
    /// Returns the brands present in the list, in group order, with desk141 and contract141 shown
    /// only once.
    /// </summary>
    public static IReadOnlyList<Marke> Produkte(IEnumerable<HubInstanz> liste)
        => Gruppieren(liste).Select(g => g.Marke).ToList();

    /// <summary>
    /// Matching ignores case. An unmatched role comes back in its lowercased form, so "Custom"
    /// gives "custom", while "SuperUser" gives "Admin".
    /// </summary>
    public static string RolleText(string rolle) => rolle.ToLowerInvariant() switch
    {
        "owner" => Text.L("Inhaber", "Owner"),
        "admin" or "superuser" => Text.L("Admin", "Admin"),
        "betreiber" => Text.L("Betreiber", "Operator"),
        "orga" => Text.L("Organisation", "Organiser"),
        "verwaltung" => Text.L("Verwaltung", "Office"),
        "kassier" => Text.L("Kassier", "Treasurer"),
        "sektionskassier" or "sektionskassa" => Text.L("Sektionskassa", "Section treasurer"),
        "sektionsleiter" => Text.L("Sektionsleitung", "Section lead"),
        "trainer" => Text.L("Trainer", "Coach"),
        "pruefer" => Text.L("Prüfer", "Examiner"),
        "leser" => Text.L("Nur lesen", "Read only"),
        "ring" => Text.L("Ringleitung", "Ring official"),
        "event" => Text.L("Event-Admin", "Event admin"),
        "gym" => Text.L("Gym-Zugang", "Gym login"),
        "kasse" => Text.L("Kasse", "Box office"),
        "einlass" => Text.L("Einlass", "Entry"),
        "mitglied" => Text.L("Mitglied", "Member"),
        "" => "",
        var sonst => sonst,
    };

    public static string AnzahlText(HubInstanz i)
    {
        // Zero or negative counts produce no label.
        if (i.Anzahl <= 0) return "";
        // Picks German and English singular and plural nouns per product; an unknown code falls
        // back to a generic entry noun.
        var (de1, dep, en1, enp) = i.Produkt switch
        {
            "gym141" => ("Mitglied", "Mitglieder", "member", "members"),
            "event141" or "ticket141" => ("Event", "Events", "event", "events"),
            "test141" => ("Test", "Tests", "test", "tests"),
            "task141" => ("Aufgabe", "Aufgaben", "task", "tasks"),
            "academy141" => ("Kurs", "Kurse", "course", "courses"),
            "contract141" or "desk141" => ("Vertrag", "Verträge", "contract", "contracts"),
            _ => ("Eintrag", "Einträge", "item", "items"),
        };
        // The thousands separator follows the language: 12345 gym members gives "12.345
        // Mitglieder" in German and "12,345 members" in English. Only a count of exactly 1 takes
        // the singular.
        return i.Anzahl.ToString("N0", Text.Sprache == "de"
                   ? System.Globalization.CultureInfo.GetCultureInfo("de-DE")
                   : System.Globalization.CultureInfo.InvariantCulture)
               + " " + (i.Anzahl == 1 ? Text.L(de1, en1) : Text.L(dep, enp));
    }

    public static string Datum(HubEintrag e)
    {
        // The invariant culture keeps the pattern literal, so the output does not vary with the
        // machine's culture.
        var fmt = Text.Sprache == "de" ? "dd.MM.yyyy" : "yyyy-MM-dd";
        var kultur = System.Globalization.CultureInfo.InvariantCulture;
        // A missing end, or one equal to the start, shows a single date. Otherwise start and end
        // are joined by an en dash.
        return e.Ende is null || e.Ende == e.Beginn
            ? e.Beginn.ToString(fmt, kultur)
            : e.Beginn.ToString(fmt, kultur) + " – " + e.Ende.Value.ToString(fmt, kultur);
    }
}
