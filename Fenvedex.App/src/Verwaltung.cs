/*
 * Shows a hub instance's management page as a modal over the first window's page, one at a time.
 * It can also hand an address to the system launcher instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fenvedex.Core;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Fenvedex.App;

/// <summary>
/// Öffnet die Verwaltungsseite einer Hub-Instanz modal in der Anwendung
/// oder die Adresse im Browser.
/// </summary>
public sealed class Verwaltung
{
    /// <summary>
    /// Set back to null by the callback given to the page, so a new page can open again.
    /// </summary>
    private VerwaltungSeite? _offen;

    public bool IstOffen => _offen is not null;

    public async Task InAppAsync(string adresse, HubInstanz instanz)
    {
        // A call made while a page is still open does nothing.
        if (_offen is null)
        {
            var oberste = Application.Current?.Windows
                .FirstOrDefault()?.Page;
            if (oberste is null)
            {
                return;
            }

            _offen = new VerwaltungSeite(adresse, instanz, () => _offen = null);
            await oberste.Navigation.PushModalAsync(_offen, false);
        }
    }

    /// <summary>
    /// new Uri throws if the address is not an absolute URI.
    /// </summary>
    public static Task<bool> ImBrowserAsync(string adresse) =>
        Launcher.Default.OpenAsync(new Uri(adresse));
}
