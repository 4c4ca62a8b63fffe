using Fenvedex.Core;
using Microsoft.Maui.Controls;

namespace Fenvedex.App;

/// <summary>
/// Native Seite über dem Hauptfenster: Verwaltung einer bestehenden Instanz
/// in einer eingebetteten Web-Ansicht.
/// Mit „Zurück zur Übersicht“ wird die Seite geschlossen und die Cookies
/// der Web-Ansicht werden gelöscht.
/// </summary>
public sealed class VerwaltungSeite : ContentPage
{
    private readonly WebView _web;
    private readonly Action _geschlossen;
    private readonly string _start;
    private bool _zu;

    public VerwaltungSeite(string adresse, HubInstanz instanz, Action geschlossen)
    {
        _start = adresse;
        _geschlossen = geschlossen;
        // Die Farbe des Bands folgt der Marke des Produkts der Instanz.
        var f = Marken.Fuer(instanz.Produkt);

        Title = instanz.Name;
        BackgroundColor = Colors.White;
        SafeAreaEdges = SafeAreaEdges.All;

        _web = new WebView
        {
            Source = new UrlWebViewSource { Url = adresse }
        };

        var laden = new ActivityIndicator
        {
            IsRunning = true,
            Color = Colors.White,
            WidthRequest = 22,
            HeightRequest = 22
        };
        // The indicator reappears for every navigation inside the backend, not only the first
        // load.
        _web.Navigating += (_, _) => laden.IsRunning = laden.IsVisible = true;
        _web.Navigated += (_, e) =>
        {
            // The indicator is hidden on every result, failures included, so it never keeps
            // spinning behind the alert.
            laden.IsRunning = laden.IsVisible = false;
            // Fehlgeschlagene Navigation: eine freundliche Meldung statt
            // eines weißen Schirms.
            if (e.Result == WebNavigationResult.Failure ||
                e.Result == WebNavigationResult.Timeout)
                _ = DisplayAlertAsync(
                    Text.L("Keine Verbindung", "No connection"),
                    Text.L("Die Seite konnte nicht geladen werden.", "The page could not be loaded."),
                    "OK");
        };

        // ‹ Fenvedex: schließt die Seite und kehrt zur Übersicht zurück.
        var zurueck = Knopf("‹  Fenvedex", Text.L("Zurück zur Übersicht", "Back to overview"), () => SchliessenAsync());
        var neu = Knopf("⟳", Text.L("Neu laden", "Reload"), () => _web.Reload());
        var draussen = Knopf("↗", Text.L("Im Browser öffnen", "Open in browser"), () => ImBrowserAsync());

        var titel = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            Children =
            {
                new Label { Text = instanz.Name, TextColor = Colors.White, FontAttributes = FontAttributes.Bold, FontSize = 16, LineBreakMode = LineBreakMode.TailTruncation },
                new Label { Text = instanz.ProduktName, TextColor = Color.FromArgb("#cbd5e1"), FontSize = 12 }
            }
        };
        var band = new Border
        {
            BackgroundColor = Color.FromArgb(f.Kachel),
            WidthRequest = 10,
            HeightRequest = 34,
            StrokeThickness = 0,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 4 },
            VerticalOptions = LayoutOptions.Center
        };

        var leiste = new Grid
        {
            BackgroundColor = Color.FromArgb("#0f172a"),
            Padding = new Thickness(6, 6),
            ColumnSpacing = 8,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // Column indices match the definitions; only the title sits in the Star column, so its
        // label truncates instead of pushing the buttons off.
        leiste.Add(zurueck, 0); leiste.Add(band, 1); leiste.Add(titel, 2); leiste.Add(laden, 3); leiste.Add(neu, 4); leiste.Add(draussen, 5);

        var inhalt = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
        };
        inhalt.Add(leiste, 0, 0);
        inhalt.Add(_web, 0, 1);
        Content = inhalt;
    }

    /// <summary>
    /// Knopf der Leiste mit eigenem Hinweis: beschreibend für
    /// Sprachausgabe und als Tooltip.
    /// </summary>
    private static Button Knopf(string text, string hilfe, Action klick)
    {
        var k = new Button
        {
            Text = text,
            BackgroundColor = Colors.Transparent,
            TextColor = Colors.White,
            FontSize = 15,
            Padding = new Thickness(12, 6),
            CornerRadius = 8,
            BorderWidth = 0
        };
        SemanticProperties.SetDescription(k, hilfe);
        ToolTipProperties.SetText(k, hilfe);
        k.Clicked += (_, _) => klick();
        return k;
    }

    /// <summary>
    /// Android-Zurück: innerhalb des Backends zeitlich zurück, erst auf der
    /// ersten Seite schließt die Ansicht zur Übersicht.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        if (_web.CanGoBack) _web.GoBack();
        else _ = SchliessenAsync();
        // Returning true stops the default back handling, so the page closes only through
        // SchliessenAsync.
        return true;
    }

    /// <summary>
    /// Im Browser öffnen: die aktuelle Adresse der Ansicht, sonst der Start
    /// der Instanz. Eine SSO-Adresse der App wird durch den Admin-Einstieg
    /// ersetzt; vorher weist ein Hinweis auf die erneute Anmeldung hin.
    /// </summary>
    private async Task ImBrowserAsync()
    {
        // This falls back to the start address when Source is not a URL source or its Url is null.
        var adresse = (_web.Source as UrlWebViewSource)?.Url ?? _start;
        if (adresse.Contains("/konto/sso", StringComparison.Ordinal))
        {
            await DisplayAlertAsync(
                Text.L("Im Browser öffnen", "Open in browser"),
                Text.L("Im Browser bitte noch einmal anmelden – die Anmeldung der App gilt nur hier.",
                       "Please sign in again in the browser – the app's sign-in only applies here."),
                "OK");
            // The absolute path "/admin" replaces the whole path and query while keeping scheme,
            // host and port. For example, …/konto/sso?t=… becomes …/admin.
            adresse = new Uri(new Uri(adresse), "/admin").ToString();
        }
        await Verwaltung.ImBrowserAsync(adresse);
    }

    private async Task SchliessenAsync()
    {
        // This flag is shared with OnDisappearing, so cookie deletion and the close callback run
        // only once. PopModalAsync itself triggers OnDisappearing, which then finds the flag
        // already set.
        if (_zu) return; // Doppelaufruf-Schutz
        _zu = true;
        // Cookies are cleared before the page is popped, while it is still shown, and before the
        // caller is told it has closed.
        CookiesLoeschen();
        _geschlossen();
        await Navigation.PopModalAsync(false);
    }

    /// <summary>
    /// Jeder andere Weg nach draußen (Gesten, Fenster schließen) löscht
    /// ebenfalls die Cookies – die sichtbaren Wege führen über SchliessenAsync.
    /// </summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (!_zu)
        {
            // This covers the paths that bypass SchliessenAsync.
            _zu = true;
            CookiesLoeschen();
            _geschlossen();
        }
    }

    private void CookiesLoeschen()
    {
        try
        {
#if WINDOWS
            #pragma warning disable CA1416 // Windows-Cookies nur unter Windows
            (_web.Handler?.PlatformView as Microsoft.UI.Xaml.Controls.WebView2)?.CoreWebView2?.CookieManager.DeleteAllCookies();
            #pragma warning restore CA1416
#endif
        }
        catch { }
    }
}
