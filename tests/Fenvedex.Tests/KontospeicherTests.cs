/*
 * Round-trips a saved hub login through Kontospeicher. The account goes to a JSON file and the
 * token goes to the Tresor. Each step is checked by a fresh instance that reads the same path.
 */
namespace Fenvedex.Tests;

public class KontospeicherTests
{
    [Fact]
    public async Task Merken_Laden_Vergessen_Vorschlag()
    {
        var pfad = Path.Combine(Path.GetTempPath(), "fenvedex-" + Guid.NewGuid(), "konto.json");
        var tresor = new Tresor();
        await new Kontospeicher(pfad, tresor).MerkenAsync("https://hub.test", new HubSitzung("tok", new HubKonto("Ann", "ann@x.test", true)));

        // Der Schlüssel steht nur im Tresor, nicht in der Kontodatei.
        Assert.DoesNotContain("tok", File.ReadAllText(pfad));

        var neu = new Kontospeicher(pfad, tresor);
        var k = await neu.LadenAsync();
        Assert.Equal(new Angemeldet("https://hub.test", "Ann", "ann@x.test", true) { Token = "tok" }, k);

        await neu.AktualisierenAsync(new HubKonto("Ann B", "ann@x.test", false));
        // Forgetting clears the login but keeps the server and email, which Vorschlag still
        // offers. A missing file yields the standard server and an empty email.
        await neu.VergessenAsync();
        Assert.Null(await new Kontospeicher(pfad, tresor).LadenAsync());
        Assert.Equal(("https://hub.test", "ann@x.test"), new Kontospeicher(pfad, tresor).Vorschlag());
        Assert.Equal((Kontospeicher.StandardServer, ""), new Kontospeicher(pfad + ".fehlt", tresor).Vorschlag());
    }
}
