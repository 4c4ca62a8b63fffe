/*
 * Chooses German or English for the interface, caches that choice statically, and formats times,
 * durations and file sizes to match it.
 */
using System.Globalization;

namespace Fenvedex.Core;

/// <summary>Sprache der Oberfläche: Deutsch oder Englisch (aus der Browsersprache).</summary>
public static class Text
{
    private static string? _sprache;

    public static string Sprache
    {
        // Resolved once from the UI culture and then cached; any language other than German
        // becomes English.
        get => _sprache ??= CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en";
        // Any other value clears the cache, so the next read derives the language from the culture
        // again.
        set => _sprache = value is "de" or "en" ? value : null;
    }

    public static string L(string de, string en) => Sprache == "de" ? de : en;

    /// <summary>
    /// The value is treated as UTC whatever its Kind, then shown in the machine's local time.
    /// </summary>
    public static string Zeit(DateTime utc)
        => DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime()
            .ToString(Sprache == "de" ? "dd.MM.yyyy HH:mm" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

    /// <summary>
    /// Non-positive durations give an empty string. 3725000 ms gives "1:02:05", and 65000 ms gives
    /// "1:05".
    /// </summary>
    public static string Dauer(int ms)
        => ms <= 0 ? "" : TimeSpan.FromMilliseconds(ms).TotalHours >= 1
            ? TimeSpan.FromMilliseconds(ms).ToString(@"h\:mm\:ss")
            : TimeSpan.FromMilliseconds(ms).ToString(@"m\:ss");

    public static string Groesse(long bytes)
    {
        var k = Sprache == "de" ? CultureInfo.GetCultureInfo("de-AT") : CultureInfo.InvariantCulture;
        // Uses binary units: 1610612736 bytes gives "1,5 GB" in German. Anything under 1 MB uses
        // integer division with a floor of 1, so 0 bytes shows "1 KB".
        return bytes >= 1024.0 * 1024 * 1024 ? (bytes / (1024.0 * 1024 * 1024)).ToString("0.0", k) + " GB"
             : bytes >= 1024.0 * 1024        ? (bytes / (1024.0 * 1024)).ToString("0", k) + " MB"
             : Math.Max(1, bytes / 1024).ToString(k) + " KB";
    }
}
