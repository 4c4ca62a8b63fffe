// Stand-ins für das Gerät, die MAUI Essentials außerhalb seiner Plattformen nicht hat.
using System.Text.Json;
using Fenvedex.Core;
using Microsoft.Maui.ApplicationModel;

namespace Fenvedex.Stubs.Host;

/// <summary>Stand-in für den geschützten Speicher des Geräts (SecureStorage, den GeraeteTresor nutzt): eine Datei.</summary>
sealed class DateiTresor(string pfad) : ITresor
{
    Dictionary<string, string> Lesen()
        => File.Exists(pfad) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(pfad))! : new();

    void Schreiben(Dictionary<string, string> werte)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(pfad)!);
        File.WriteAllText(pfad, JsonSerializer.Serialize(werte));
    }

    public Task<string?> LesenAsync(string schluessel) => Task.FromResult(Lesen().GetValueOrDefault(schluessel));

    public Task SchreibenAsync(string schluessel, string wert)
    {
        var werte = Lesen();
        werte[schluessel] = wert;
        Schreiben(werte);
        return Task.CompletedTask;
    }

    public void Entfernen(string schluessel)
    {
        var werte = Lesen();
        if (werte.Remove(schluessel)) Schreiben(werte);
    }
}

/// <summary>Stand-in für den Browser-Start des Geräts (Launcher): schreibt die Adresse auf die Konsole.</summary>
sealed class KonsolenBrowser : ILauncher
{
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    public Task<bool> OpenAsync(OpenFileRequest request) => Task.FromResult(false);

    public Task<bool> OpenAsync(Uri uri)
    {
        Console.WriteLine("Im Browser öffnen: " + uri);
        return Task.FromResult(true);
    }
}
