/*
 * Builds the MAUI app. It registers the Blazor WebView with MudBlazor services and adds singletons
 * for the hub client, the key-value store, the account store and Verwaltung.
 */
namespace Fenvedex.App;

using System;
using System.IO;
using System.Net.Http;
using Fenvedex.Core;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;
using MudBlazor.Services;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // Set before the builder runs so the WebView2 runtime on Windows keeps its data inside the
        // app's data folder.
        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER",
            Path.Combine(FileSystem.AppDataDirectory, "WebView2"));

        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts => fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular"));

        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddMudServices();

        // One HttpClient is shared by the single HubClient; requests that take longer than 30
        // seconds fail with a timeout.
        builder.Services.AddSingleton(new HubClient(new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(30),
        }));
        builder.Services.AddSingleton<ITresor, GeraeteTresor>();
        // The factory builds the account file path at startup and passes in the registered
        // ITresor, which is GeraeteTresor.
        builder.Services.AddSingleton(sp => new Kontospeicher(
            Path.Combine(FileSystem.AppDataDirectory, "konto.json"),
            sp.GetRequiredService<ITresor>()));

        builder.Services.AddSingleton<Verwaltung>();

        return builder.Build();
    }
}
