// Stand-ins für das Gerät, die MAUI Essentials außerhalb seiner Plattformen nicht hat: Dateisystem,
// geschützter Speicher, Einstellungen und Browser-Start. Program.cs setzt sie vor MauiProgram ein.
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Fenvedex.Stubs.Host;

/// <summary>Stand-in für das Dateisystem des Geräts: Daten und Cache liegen im Datenordner des Hosts.</summary>
sealed class Dateisystem(string daten) : IFileSystem
{
    public string AppDataDirectory => daten;
    public string CacheDirectory => daten;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new NotSupportedException();
    public Task<bool> AppPackageFileExistsAsync(string filename) => throw new NotSupportedException();
}

/// <summary>Werte nach Schlüssel in einer JSON-Datei, damit sie einen Neustart überdauern.</summary>
abstract class JsonDatei(string pfad)
{
    protected Dictionary<string, JsonElement> Lesen()
        => File.Exists(pfad) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(pfad))! : new();

    protected void Setzen<T>(string schluessel, T wert)
    {
        var werte = Lesen();
        werte[schluessel] = JsonSerializer.SerializeToElement(wert);
        Schreiben(werte);
    }

    protected bool Loeschen(string schluessel)
    {
        var werte = Lesen();
        if (!werte.Remove(schluessel)) return false;
        Schreiben(werte);
        return true;
    }

    void Schreiben(Dictionary<string, JsonElement> werte)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(pfad)!);
        File.WriteAllText(pfad, JsonSerializer.Serialize(werte));
    }
}

/// <summary>Stand-in für den geschützten Speicher des Geräts (SecureStorage): eine Datei, unverschlüsselt.</summary>
sealed class GeschuetzterSpeicher(string pfad) : JsonDatei(pfad), ISecureStorage
{
    public Task<string?> GetAsync(string key)
        => Task.FromResult(Lesen().TryGetValue(key, out var wert) ? wert.GetString() : null);

    public Task SetAsync(string key, string value)
    {
        Setzen(key, value);
        return Task.CompletedTask;
    }

    public bool Remove(string key) => Loeschen(key);
    public void RemoveAll() => throw new NotSupportedException();
}

/// <summary>Stand-in für die Einstellungen der Anwendung (Preferences): eine Datei, ohne getrennte Bereiche (sharedName).</summary>
sealed class Einstellungen(string pfad) : JsonDatei(pfad), IPreferences
{
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
        => Lesen().TryGetValue(key, out var wert) ? wert.Deserialize<T>()! : defaultValue;

    public void Set<T>(string key, T value, string? sharedName = null) => Setzen(key, value);
    public void Remove(string key, string? sharedName = null) => Loeschen(key);
    public bool ContainsKey(string key, string? sharedName = null) => throw new NotSupportedException();
    public void Clear(string? sharedName = null) => throw new NotSupportedException();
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
