/*
 * Renders pages with bUnit against the fake hub of SeitenTest. Each test logs in, sets Hub.Antwort
 * to answer every request, renders a page and waits for its asynchronous load before reading
 * markup. Hub.Anfragen records path, method, token and body of each request, so the tests also
 * check what a page sent, not only what it shows.
 */
using System.Net;
using Bunit;
using Fenvedex.App.Components.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Sections;
using MudBlazor;

namespace Fenvedex.Tests;

public class BetreiberSeitenTests : SeitenTest
{
    [Fact]
    public async Task Finanzen_zeigt_die_Zahlen_des_Hubs()
    {
        await AnmeldenAsync();
        var zahlung = new HubZahlung("k7", "Berg GmbH", "Gym141 Jahresabo", 99000, new DateTime(2026, 7, 1, 10, 0, 0, DateTimeKind.Utc), "R-7");
        var f = new HubFinanzen(123456, 12 * 123456, 4100, 50000, 40000, 900000, 700000, 2000000, 30000, 30, 2, 28, 31, 3, 8, 1, 1, 12, 0,
            new[] { new HubMonat("Jul", 50000, 2) }, new[] { new HubProduktZahlen("gym141", 50000, 900000, 2000000, 123456, 31, 3, 12) },
            Array.Empty<HubVerlaengerung>(), new[] { zahlung });
        // Every request gets this finance answer. The payment's customer id k7 must become the
        // row's link target.
        Hub.Antwort = (r => Hub.Json(f));

        var seite = Render<Finanzen>();

        // The wait covers the asynchronous load, and the assertions after it rely on that load
        // having finished.
        seite.WaitForAssertion(() => Assert.Contains("1.234,56 €", seite.Find(".h141-kpis").TextContent));
        Assert.Contains("+25 %", seite.Markup);
        Assert.Contains("1 / 8 (12 %)", seite.Markup);
        Assert.Contains("1 Abo(s) in den letzten 30 Tagen ausgelaufen", seite.Markup);
        Assert.Equal("/kunden/k7", seite.Find(".h141-zeile a").GetAttribute("href"));
        // Once logged in, the page calls the finance route and sends the token of the stored
        // account.
        Assert.Equal(("/_hub/v1/betrieb/finanzen", "t1"), (Hub.Anfragen[0].Weg, Hub.Anfragen[0].Token));
    }

    [Fact]
    public async Task Kunden_suchen_und_sortieren()
    {
        await AnmeldenAsync();
        var liste = new List<HubKunde>
        {
            Kunde("k1", "Zora Zug", 5000, 0, new DateTime(2026, 1, 1), "Linz"),
            Kunde("k2", "Anton Au", 90000, 2000, new DateTime(2025, 1, 1), "Graz"),
            Kunde("k3", "Mia Moor", 20000, 900, new DateTime(2026, 6, 1), "Graz"),
        };
        Hub.Antwort = (r => Hub.Json(liste));
        var seite = Render<Kunden>();
        string[] Namen() => seite.FindAll("a.h141-kunde .h141-zeile__text > b").Select(b => b.TextContent).ToArray();

        // The list starts ordered by revenue, highest first, and the chip switches to newest
        // first. The search then keeps that order while dropping the customer outside Graz, and a
        // search with no hits shows the empty text.
        seite.WaitForAssertion(() => Assert.Equal(new[] { "Anton Au", "Mia Moor", "Zora Zug" }, Namen()));
        seite.FindAll(".mud-chip").Single(c => c.TextContent.Contains("Neueste")).Click();
        seite.WaitForAssertion(() => Assert.Equal(new[] { "Mia Moor", "Zora Zug", "Anton Au" }, Namen()));

        seite.Find(".h141-suche input").Input("graz");
        seite.WaitForAssertion(() => Assert.Equal(new[] { "Mia Moor", "Anton Au" }, Namen()));
        seite.Find(".h141-suche input").Input("wien");
        seite.WaitForAssertion(() => Assert.Contains("Keine Kunden gefunden.", seite.Markup));
    }

    [Fact]
    public async Task Kunde_den_es_nicht_gibt()
    {
        await AnmeldenAsync();
        Hub.Antwort = (r => Hub.Fehler(HttpStatusCode.NotFound, "not_found"));

        // The space in the id is percent-encoded into the request path, and the hub's 404 turns
        // into the not-found text.
        var seite = Render<Kunde>(p => p.Add(s => s.Id, "k 9"));

        seite.WaitForAssertion(() => Assert.Contains("Diesen Kunden gibt es nicht (mehr).", seite.Markup));
        Assert.Equal("/_hub/v1/betrieb/kunden/k%209", Hub.Anfragen[0].Weg);
    }

    [Fact]
    public async Task Ohne_Konto_zur_Anmeldung_ohne_Betreiberrecht_nicht_gefunden()
    {
        // Without a stored account the page redirects to login. A logged-in non-operator gets the
        // not-found event instead, and in neither case does the page send a request to the hub.
        var nav = Services.GetRequiredService<NavigationManager>();
        Render<Finanzen>();
        Assert.EndsWith("/anmelden", nav.Uri);

        await AnmeldenAsync(betreiber: false);
        var nichtGefunden = false;
        nav.OnNotFound += (_, _) => nichtGefunden = true;
        Render<Finanzen>();
        Assert.True(nichtGefunden);
        Assert.Empty(Hub.Anfragen);
    }

    [Fact]
    public async Task Fehler_des_Hubs_Text_fehlende_Rechte_oder_abgelaufene_Anmeldung()
    {
        await AnmeldenAsync();
        // A 429 shows a text, a 403 raises the not-found event, and a 401 redirects to login and
        // removes the stored account.
        Hub.Antwort = (r => Hub.Fehler(HttpStatusCode.TooManyRequests, "throttled"));
        var seite = Render<Kunden>();
        seite.WaitForAssertion(() => Assert.Contains("Zu viele Anfragen", seite.Markup));

        Hub.Antwort = r => Hub.Fehler(HttpStatusCode.Forbidden, "forbidden");
        var nichtGefunden = false;
        Services.GetRequiredService<NavigationManager>().OnNotFound += (_, _) => nichtGefunden = true;
        Render<Kunden>().WaitForAssertion(() => Assert.True(nichtGefunden));

        Hub.Antwort = (r => Hub.Fehler(HttpStatusCode.Unauthorized, "unauthorized"));
        Render<Kunden>().WaitForAssertion(() => Assert.EndsWith("/anmelden", Services.GetRequiredService<NavigationManager>().Uri));
        Assert.Null(await Konten.LadenAsync());
    }
}

public class AnmeldenTests : SeitenTest
{
    [Fact]
    public async Task Anmelden_merkt_das_Konto_und_geht_zur_Uebersicht_falsches_Passwort_sagt_es()
    {
        var nav = Services.GetRequiredService<NavigationManager>();
        nav.NavigateTo("/anmelden");
        var seite = Render<Anmelden>();
        // The email is typed with surrounding spaces, and the request body later shows it trimmed.
        // A rejected login stores nothing. A successful one stores the session under the standard
        // server and navigates to the root page.
        seite.Find("input[type=email]").Input(" ann@x.test ");
        seite.Find("input[type=password]").Input("falsch");
        Hub.Antwort = r => Hub.Fehler(HttpStatusCode.Unauthorized, "unauthorized", "egal");
        seite.FindAll("button").Single(b => b.TextContent == "Anmelden").Click();
        seite.WaitForAssertion(() => Assert.Contains("E-Mail oder Passwort stimmt nicht.", seite.Find(".mud-alert").TextContent));
        Assert.Null(await Konten.LadenAsync());

        seite.Find("input[type=password]").Input("geheim");
        Hub.Antwort = r => Hub.Json(new HubSitzung("neu", new HubKonto("Ann", "ann@x.test", false)));
        seite.FindAll("button").Single(b => b.TextContent == "Anmelden").Click();

        seite.WaitForAssertion(() => Assert.Equal("http://localhost/", nav.Uri));
        Assert.Equal("{\"email\":\"ann@x.test\",\"passwort\":\"geheim\"}", Hub.Anfragen[^1].Inhalt);
        Assert.Equal(new Angemeldet(Kontospeicher.StandardServer, "Ann", "ann@x.test", false) { Token = "neu" }, await Konten.LadenAsync());
    }
}

public class UebersichtTests : SeitenTest
{
    static HubInstanz I(string name, string produkt)
        => new(Guid.NewGuid(), name, name, produkt, Marken.Fuer(produkt).Name, "owner", "Ann", false, 0, null!);

    [Fact]
    public async Task Gruppiert_nach_Marke_filtert_live_und_sucht_fuer_Betreiber_weitere()
    {
        await AnmeldenAsync();
        var eigene = new[] { I("Sommerfest", "event141"), I("Altvertrag", "desk141"), I("Halle", "gym141"), I("Cup", "event141") };
        // The extra hit and the total of 40 come back only when the query contains suche=fest, so
        // the page must pass its search text on to the hub.
        Hub.Antwort = r => Hub.Json(new HubUebersicht(new HubKonto("Olga Ort", "olga@hub.test", true), eigene,
            r.RequestUri!.Query.Contains("suche=fest") ? new[] { I("Stadtfest", "ticket141") } : [], r.RequestUri.Query.Contains("suche=fest") ? 40 : 0));

        var seite = Render<Uebersicht>();
        string[] Titel() => seite.FindAll("section h2").Select(h => h.TextContent.Trim()).ToArray();
        string[] Namen() => seite.FindAll(".h141-zeile__text > b").Select(b => b.TextContent).ToArray();

        // Sections follow the fixed brand order and leave out brands without instances. Desk
        // instances appear under the contract title, and names within a section are alphabetical.
        seite.WaitForAssertion(() => Assert.Equal(new[] { "Gym141", "Event141", "Contract141" }, Titel()));
        Assert.Equal(new[] { "Halle", "Cup", "Sommerfest", "Altvertrag" }, Namen());

        seite.Find(".h141-suche input").Input("fest");
        // Typing filters the own instances locally and appends the hub's hit. The count says how
        // many of the hub's total are shown.
        seite.WaitForAssertion(() => Assert.Equal(new[] { "Sommerfest", "Stadtfest" }, Namen()));
        Assert.Contains("1 von 40 Treffern", seite.Markup);
        Assert.Equal("/_hub/v1/uebersicht?suche=fest", Hub.Anfragen[^1].Weg);

        seite.Find(".h141-suche input").Input("");
        seite.WaitForAssertion(() => Assert.Equal(4, Namen().Length));
        // Clearing the search restores all four instances, and a brand chip then narrows the list
        // to that brand.
        seite.FindAll(".mud-chip").Single(c => c.TextContent == "Contract141").Click();
        seite.WaitForAssertion(() => Assert.Equal(new[] { "Altvertrag" }, Namen()));
    }

    [Fact]
    public async Task Abmelden_nach_der_Bestaetigung_behaelt_die_Email()
    {
        await AnmeldenAsync(betreiber: false);
        Hub.Antwort = r => Hub.Json(new HubUebersicht(new HubKonto("Olga Ort", "olga@hub.test", false), [], [], 0));
        // Leiste und Dialoge liegen im Layout, hier neben der Seite.
        var leiste = Render<SectionOutlet>(p => p.Add(s => s.SectionName, "leiste"));
        var dialoge = Render<MudDialogProvider>();
        var seite = Render<Uebersicht>();
        seite.WaitForAssertion(() => Assert.Contains("noch keine Instanz", seite.Markup));

        // Confirming in the dialog sends a POST with the token, forgets the account and goes to
        // login. Vorschlag still keeps the server and email for the next login.
        leiste.Find("button[aria-label=Abmelden]").Click();
        dialoge.WaitForAssertion(() => dialoge.FindAll(".mud-dialog button").Single(b => b.TextContent == "Abmelden").Click());

        seite.WaitForAssertion(() => Assert.EndsWith("/anmelden", Services.GetRequiredService<NavigationManager>().Uri));
        Assert.Equal((HttpMethod.Post, "/_hub/v1/abmelden", "t1"), (Hub.Anfragen[^1].Methode, Hub.Anfragen[^1].Weg, Hub.Anfragen[^1].Token));
        Assert.Null(await Konten.LadenAsync());
        Assert.Equal((Server, "olga@hub.test"), Konten.Vorschlag());
    }
}
