// Stand-in für MAUIs Windows-Host, der hier nicht läuft: setzt die Stand-ins des Geräts ein, startet die
// App mit MauiProgram.CreateMauiApp() und rendert Fenvedex.App.Components.Routes interaktiv auf dem
// Server, auf 127.0.0.1 (Einstellung "Port", sonst 5140), mit den Diensten, die MauiProgram verbunden
// hat. Der Datenordner kommt aus der Einstellung "Daten". Verwaltung.InAppAsync findet hier kein
// MAUI-Fenster und tut nichts.
using System.Reflection;
using Fenvedex.App;
using Fenvedex.Core;
using Fenvedex.Stubs.Host;
using Microsoft.Extensions.FileProviders;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using MudBlazor.Services;

var builder = WebApplication.CreateBuilder(args);
// Die Dateien von MudBlazor und Blazor (_content, _framework) auch außerhalb von Development.
builder.WebHost.UseStaticWebAssets();
var daten = builder.Configuration["Daten"]
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fenvedex");

// Die Setter des Geräts sind in MAUI Essentials intern.
static void Einsetzen(Type typ, string setter, object geraet)
    => typ.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [geraet]);
Einsetzen(typeof(FileSystem), "SetCurrent", new Dateisystem(daten));
Einsetzen(typeof(SecureStorage), "SetDefault", new GeschuetzterSpeicher(Path.Combine(daten, "tresor.json")));
Einsetzen(typeof(Preferences), "SetDefault", new Einstellungen(Path.Combine(daten, "einstellungen.json")));
Einsetzen(typeof(Launcher), "SetDefault", new KonsolenBrowser());

// Die Seiten bekommen dieselben Dienste, die MauiProgram angelegt hat.
var maui = MauiProgram.CreateMauiApp().Services;
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();
builder.Services.AddSingleton(maui.GetRequiredService<HubClient>());
builder.Services.AddSingleton(maui.GetRequiredService<ITresor>());
builder.Services.AddSingleton(maui.GetRequiredService<Kontospeicher>());
builder.Services.AddSingleton(maui.GetRequiredService<Verwaltung>());

var app = builder.Build();
app.Urls.Add("http://127.0.0.1:" + (app.Configuration["Port"] ?? "5140"));
// Die Web-Dateien der App liegen an der Wurzel, wie in der BlazorWebView.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.GetFullPath(Path.Combine(builder.Environment.ContentRootPath, "..", "..", "Fenvedex.App", "wwwroot"))),
});
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<Fenster>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(Fenvedex.App.Components.Routes).Assembly);
app.Run();
