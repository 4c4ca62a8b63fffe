/*
 * Checks the pure helpers behind the operator and start pages with German texts: percentage, money
 * and conversion formatting, licence status, and filtering, sorting and grouping of customers and
 * instances. Each class sets Text.Sprache in its constructor, and xUnit builds a new instance per
 * test, so every test sees German output.
 */
namespace Fenvedex.Tests;

public class BetriebTests
{
    public BetriebTests() => Text.Sprache = "de";

    [Fact]
    public void Prozent_rundet_weg_von_null_und_braucht_eine_Vorperiode()
    {
        // 205 against 200 is +2.5 %, which rounds away from zero to 3. 195 gives −2.5 and so −3. A
        // zero previous period yields null, and a negative one yields an empty text.
        Assert.Equal(3, Betrieb.Prozent(205, 200));
        Assert.Equal(-3, Betrieb.Prozent(195, 200));
        Assert.Null(Betrieb.Prozent(5, 0));
        Assert.Equal("+3 %", Betrieb.ProzentText(205, 200));
        Assert.Equal("−3 %", Betrieb.ProzentText(195, 200));
        Assert.Equal("±0 %", Betrieb.ProzentText(200, 200));
        Assert.Equal("", Betrieb.ProzentText(200, -10));
    }

    [Fact]
    public void Geld_und_Umwandlung()
    {
        // Amounts are in cents, so 123456 is 1.234,56 €. With the flag it is shown whole as 1.235
        // €. Conversion shows converted over total with the share, where 1 of 8 gives 12 %; a zero
        // total gives a dash.
        Assert.Equal("1.234,56 €", Betrieb.Euro(123456));
        Assert.Equal("1.235 €", Betrieb.Euro(123456, true));
        Assert.Equal("1 / 8 (12 %)", Betrieb.Umwandlung(8, 1));
        Assert.Equal("–", Betrieb.Umwandlung(0, 0));
    }

    [Fact]
    public void Lizenzstatus_prueft_den_Ablauf_vor_der_Testphase()
    {
        // An expired end date wins over the test flag. An unknown status string passes through
        // unchanged, and revoked maps to gesperrt.
        var jetzt = new DateTime(2026, 7, 1, 0, 0, 0, DateTimeKind.Utc);
        HubLizenz L(string status, bool test, DateTime? bis) => new("gym141", "Gym141", status, test, jetzt.AddYears(-1), bis);
        Assert.Equal("abgelaufen", Betrieb.LizenzStatus(L("active", true, jetzt.AddDays(-1)), jetzt));
        Assert.Equal("Testphase", Betrieb.LizenzStatus(L("active", true, jetzt.AddDays(1)), jetzt));
        Assert.Equal("aktiv", Betrieb.LizenzStatus(L("active", false, null), jetzt));
        Assert.Equal("gesperrt", Betrieb.LizenzStatus(L("revoked", false, null), jetzt));
        Assert.Equal("paused", Betrieb.LizenzStatus(L("paused", false, null), jetzt));
    }

    /// <summary>
    /// Builds a customer located in Graz whose extra strings are further searchable values.
    /// </summary>
    static HubKunde K(string id, string name, string firma, long umsatz, long mrr, int tag, params string[] weitere)
        => new(id, id + "@x.test", name, firma, "Graz", "AT", new DateTime(2026, 1, tag), 0, 0, 0, mrr, umsatz, null, weitere, false, false);

    [Fact]
    public void Kunden_filtern_jedes_Wort_in_irgendeinem_Feld()
    {
        var liste = new[] { K("a", "Anna Berg", "", 0, 0, 1, "rechnung@berg.test"), K("b", "Bert Tal", "Tal GmbH", 0, 0, 2) };
        // Every word must match some field, ignoring case. The city word matches both customers,
        // but the second word only matches a's extra value. A blank query keeps all.
        Assert.Equal(new[] { "a" }, Betrieb.Filtern(liste, "graz BERG.test").Select(k => k.Id));
        Assert.Empty(Betrieb.Filtern(liste, "graz wien"));
        Assert.Equal(2, Betrieb.Filtern(liste, "  ").Count());
    }

    [Fact]
    public void Kunden_sortieren()
    {
        var liste = new[] { K("a", "zora", "", 500, 10, 1), K("b", "Anton", "", 500, 90, 3), K("c", "", "Mitte AG", 900, 0, 2) };
        // Revenue, MRR and newest sort descending, and the revenue tie between a and b comes out b
        // first. In name order the nameless c sorts by its firm, between b and a.
        Assert.Equal("cba", string.Concat(Betrieb.Sortieren(liste, Betrieb.Sortierung.Umsatz).Select(k => k.Id)));
        Assert.Equal("bac", string.Concat(Betrieb.Sortieren(liste, Betrieb.Sortierung.Mrr).Select(k => k.Id)));
        Assert.Equal("bca", string.Concat(Betrieb.Sortieren(liste, Betrieb.Sortierung.Neu).Select(k => k.Id)));
        Assert.Equal("bca", string.Concat(Betrieb.Sortieren(liste, Betrieb.Sortierung.Name).Select(k => k.Id)));
    }
}

public class StartseiteTests
{
    public StartseiteTests() => Text.Sprache = "de";

    static HubInstanz I(string name, string produkt, bool gesperrt = false, string rolle = "owner", string? inhaber = null, int anzahl = 0)
        => new(Guid.NewGuid(), name, name.ToLowerInvariant(), produkt, Marken.Fuer(produkt).Name, rolle, inhaber!, gesperrt, anzahl, null!);

    [Fact]
    public void Gruppieren_nach_Marke_Desk_zu_Contract_Gesperrte_zuletzt()
    {
        var liste = new[] { I("Vertrag B", "contract141"), I("Alt", "desk141"), I("Cup", "event141", gesperrt: true),
            I("Zentrum", "gym141"), I("Anders", "event141"), I("Neu", "neu141") };

        var g = Startseite.Gruppieren(liste);
        // Groups follow a fixed brand order with the unknown code last. Desk instances join the
        // contract group, and within a group locked ones follow the rest in name order. A product
        // filter leaves one group, and the contract filter still holds both instances.
        Assert.Equal(new[] { "gym141", "event141", "contract141", "neu141" }, g.Select(x => x.Marke.Code));
        Assert.Equal(new[] { "Anders", "Cup" }, g[1].Instanzen.Select(i => i.Name));
        Assert.Equal(new[] { "Alt", "Vertrag B" }, g[2].Instanzen.Select(i => i.Name));
        Assert.Equal("Event141", Assert.Single(Startseite.Gruppieren(liste, "event141")).Marke.Name);
        Assert.Equal(2, Assert.Single(Startseite.Gruppieren(liste, "contract141")).Instanzen.Count);
        Assert.Equal(4, Startseite.Produkte(liste).Count);
    }

    [Fact]
    public void Filtern_sucht_in_Rolle_Beschreibung_und_Inhaber()
    {
        var liste = new[] { I("Cup", "event141", rolle: "KASSE", inhaber: "Eva"), I("Zentrum", "gym141", rolle: "trainer") };
        // Every word must hit the role (case ignored), the brand description or the owner. A null
        // query returns everything.
        Assert.Equal("Cup", Assert.Single(Startseite.Filtern(liste, "kasse turniere eva")).Name);
        Assert.Equal("Zentrum", Assert.Single(Startseite.Filtern(liste, "vereine")).Name);
        Assert.Equal(2, Startseite.Filtern(liste, null!).Count());
    }

    [Fact]
    public void Texte_fuer_Rolle_Anzahl_und_Datum()
    {
        // Roles map regardless of case, and unknown ones are lowercased. Counts use the product's
        // noun with singular and thousands separators, and zero gives an empty text. A one-day
        // entry shows one date, otherwise a range.
        Assert.Equal("Inhaber", Startseite.RolleText("Owner"));
        Assert.Equal("sonstwas", Startseite.RolleText("SONSTWAS"));
        Assert.Equal("1 Mitglied", Startseite.AnzahlText(I("Z", "gym141", anzahl: 1)));
        Assert.Equal("12.345 Verträge", Startseite.AnzahlText(I("Z", "desk141", anzahl: 12345)));
        Assert.Equal("", Startseite.AnzahlText(I("Z", "gym141", anzahl: 0)));
        var tag = new DateTime(2026, 7, 21);
        Assert.Equal("21.07.2026", Startseite.Datum(new HubEintrag("Cup", tag, tag)));
        Assert.Equal("21.07.2026 – 23.07.2026", Startseite.Datum(new HubEintrag("Cup", tag, tag.AddDays(2))));
    }
}
