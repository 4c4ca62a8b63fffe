// Stand-in für MAUIs Windows-Host, der hier nicht läuft: rendert Fenvedex.App.Components.Routes
// interaktiv auf dem Server, auf 127.0.0.1 (Einstellung "Port", sonst 5140), mit den Diensten, die
// MauiProgram verbindet. Der Datenordner kommt aus der Einstellung "Daten". Verwaltung.InAppAsync
// findet hier kein MAUI-Fenster und tut nichts.
using System.Reflection;
using Fenvedex.App;
using Fenvedex.Core;
using Fenvedex.Stubs.Host;
using Microsoft.Extensions.FileProviders;
using Microsoft.Maui.ApplicationModel;
using MudBlazor.Services;

var builder = WebApplication.CreateBuilder(args);
// Die Dateien von MudBlazor und Blazor (_content, _framework) auch außerhalb von Development.
builder.WebHost.UseStaticWebAssets();
var daten = builder.Configuration["Daten"]
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fenvedex");

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();
builder.Services.AddSingleton(new HubClient(new HttpClient { Timeout = TimeSpan.FromSeconds(30) }));
builder.Services.AddSingleton<ITresor>(new DateiTresor(Path.Combine(daten, "tresor.json")));
builder.Services.AddSingleton(sp => new Kontospeicher(Path.Combine(daten, "konto.json"), sp.GetRequiredService<ITresor>()));
builder.Services.AddSingleton<Verwaltung>();

// Launcher.SetDefault ist in MAUI Essentials intern.
typeof(Launcher).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [new KonsolenBrowser()]);

var app = builder.Build();
app.Urls.Add("http://127.0.0.1:" + (app.Configuration["Port"] ?? "5140"));
// Die Web-Dateien der App liegen an der Wurzel, wie in der BlazorWebView.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.GetFullPath(Path.Combine(builder.Environment.ContentRootPath, "..", "..", "002_FenvedexApp", "wwwroot"))),
});
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<Fenster>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(Fenvedex.App.Components.Routes).Assembly);
app.Run();
