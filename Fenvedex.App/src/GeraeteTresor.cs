/*
 * Stores and reads string values by key in the platform's secure storage. Whenever a
 * secure-storage call throws, it falls back to the app's preferences under a prefixed key.
 */
using System;
using System.Threading.Tasks;
using Fenvedex.Core;
using Microsoft.Maui.Storage;

namespace Fenvedex.App;

/// <summary>
/// Geräteidentität: bevorzugt in der plattformeigenen geschützten Ablage,
/// sonst in den Einstellungen der Anwendung.
/// </summary>
public sealed class GeraeteTresor : ITresor
{
    /// <summary>
    /// Keeps fallback entries apart from other preference keys.
    /// </summary>
    private const string Praefix = "t:";

    public async Task<string?> LesenAsync(string schluessel)
    {
        try
        {
            return await SecureStorage.Default.GetAsync(schluessel);
        }
        catch (Exception)
        {
            // Only reached when secure storage throws, so this returns just what an earlier
            // fallback write stored.
            return Preferences.Default.Get<string?>(Praefix + schluessel, null);
        }
    }

    public async Task SchreibenAsync(string schluessel, string wert)
    {
        try
        {
            await SecureStorage.Default.SetAsync(schluessel, wert);
        }
        catch (Exception)
        {
            Preferences.Default.Set(Praefix + schluessel, wert);
        }
    }

    public void Entfernen(string schluessel)
    {
        try
        {
            SecureStorage.Default.Remove(schluessel);
        }
        catch (Exception)
        {
        }

        // Runs even when the secure removal succeeded, so a value left from an earlier fallback
        // write is cleared too.
        Preferences.Default.Remove(Praefix + schluessel);
    }
}
