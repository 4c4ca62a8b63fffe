/*
 * Renders the sign-in page and sends email, password and server address to the sign-in call,
 * storing the account on success. On first load, a device that already has a stored account goes
 * straight to the start page; otherwise the form is filled from the stored suggestion. Typing
 * updates the fields directly, and both the sign-in button and the Enter key in the password field
 * lead to AnmeldenAsync. AnmeldenAsync sets the busy flag that locks the form and the error text
 * that the render tree turns into an alert.
 */
using Fenvedex.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Fenvedex.App.Components.Pages;

// Anmelden: E-Mail und Passwort an das Konto unter der Adresse, die dieses
// Gerät kennt.
[Route("/anmelden")]
public class Anmelden : ComponentBase
{
    /// <summary>
    /// Starts at the standard server so the hidden server field still holds a usable address when
    /// the user never opens it.
    /// </summary>
    private string _server = Kontospeicher.StandardServer;
    private string _email = "";
    private string _passwort = "";
    /// <summary>
    /// True while a sign-in request is running. It disables every input and the button, and shows
    /// the progress bar.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Controls only whether the server field is shown. Hiding the field again does not reset
    /// _server, so a changed address is still used.
    /// </summary>
    private bool _erweitert;
    /// <summary>
    /// An empty string means no error; any other text is shown as an alert on the next render.
    /// </summary>
    private string _fehler = "";

    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private HubClient Client { get; set; } = default!;
    [Inject] private Kontospeicher Konten { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        // A stored account means the user is already signed in. replace: true keeps this page out
        // of the browser history, so Back does not return to the form.
        if (await Konten.LadenAsync() is not null)
        {
            Nav.NavigateTo("/", forceLoad: false, replace: true);
            return;
        }
        (_server, _email) = Konten.Vorschlag();
        _erweitert = _server != Kontospeicher.StandardServer;
    }

    /// <summary>
    /// Enter checks the same conditions that enable the button, so the keyboard cannot start a
    /// second request while one is running or sign in with an empty field.
    /// </summary>
    private async Task TasteAsync(KeyboardEventArgs e)
    {
        if (e.Key == "Enter" && !_busy && _email.Trim().Length > 0 && _passwort.Length > 0)
            await AnmeldenAsync();
    }

    private async Task AnmeldenAsync()
    {
        // Clears the previous message first so an old error never stays next to a new attempt.
        _fehler = "";
        var server = HubClient.Adresse(_server);
        // An address that cannot be parsed stops here without a network call. The server field is
        // opened so the user can see and correct the value that caused the error.
        if (server is null)
        {
            _fehler = Text.L("Die Server-Adresse stimmt nicht.", "The server address is not valid.");
            _erweitert = true;
            return;
        }
        // Set before the await so the form is disabled while the request is pending. The finally
        // block clears it on every path, including the early return for a failed sign-in and an
        // exception thrown by the call.
        _busy = true;
        try {
        // The email is trimmed, but the password is sent exactly as typed.
        var antwort = await Client.AnmeldenAsync(server, _email.Trim(), _passwort);
        if (!antwort.Ok)
        {
            // Known error codes get a fixed bilingual text. For any other code, the server's own
            // message is shown, or a generic text if it sent none.
            _fehler = antwort.Fehler switch
            {
                "unauthorized" => Text.L("E-Mail oder Passwort stimmt nicht.", "Email or password is wrong."),
                "forbidden" => Text.L("Bitte zuerst die E-Mail-Adresse bestätigen (Link in der Willkommens-Mail).",
                    "Please confirm your email address first (link in the welcome email)."),
                "throttled" => Text.L("Zu viele Versuche. Bitte in einigen Minuten noch einmal.", "Too many attempts. Please try again in a few minutes."),
                "offline" => Text.L("Keine Verbindung zum Server.", "No connection to the server."),
                "not_found" => Text.L("Dieser Server kennt Fenvedex nicht.", "This server does not know Fenvedex."),
                _ => antwort.Meldung ?? Text.L("Anmelden hat nicht geklappt.", "Sign-in failed."),
            };
            return;
        }
        // Only reached when Ok is true, which is what makes the non-null assertion on Wert hold
        // here.
        await Konten.MerkenAsync(server, antwort.Wert!);
        // Clears the password from the field before leaving the page.
        _passwort = "";
        Nav.NavigateTo("/", forceLoad: false, replace: true);
        } finally { _busy = false; }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match each frame across
        // renders, even when the conditional blocks below are skipped.
        builder.OpenComponent<MudContainer>(0);
        builder.AddComponentParameter(1, "MaxWidth", MaxWidth.Small);
        builder.AddComponentParameter(2, "Class", "py-6 px-3");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(seite =>
        {
            seite.OpenElement(4, "div");
            seite.AddAttribute(5, "class", "h141-willkommen");
            seite.AddMarkupContent(6, "<img src=\"img/symbol.svg\" alt>");
            seite.OpenComponent<MudText>(7);
            seite.AddComponentParameter(8, "Typo", Typo.h5);
            seite.AddComponentParameter(9, "HtmlTag", "h1");
            seite.AddAttribute(10, "ChildContent", (RenderFragment)(t =>
                t.AddContent(11, Text.L("Alles an einem Platz", "Everything in one place"))));
            seite.CloseComponent();
            seite.OpenComponent<MudText>(13);
            seite.AddComponentParameter(14, "Typo", Typo.body2);
            seite.AddComponentParameter(15, "Class", "mud-text-secondary");
            seite.AddAttribute(16, "ChildContent", (RenderFragment)(t =>
                t.AddContent(17, Text.L(
                    "Mit Ihrem MelteTor-Konto anmelden – Vereine, Events, Tests, Verträge und alle anderen 141-Programme erscheinen dann hier.",
                    "Sign in with your MelteTor account – your clubs, events, tests, contracts and all other 141 programs then appear here."))));
            seite.CloseComponent();
            seite.CloseElement();

            seite.OpenComponent<MudPaper>(19);
            seite.AddComponentParameter(20, "Elevation", 1);
            seite.AddComponentParameter(21, "Class", "pa-4");
            seite.AddAttribute(22, "ChildContent", (RenderFragment)(papier =>
            {
                papier.OpenComponent<MudStack>(23);
                papier.AddComponentParameter(24, "Spacing", 3);
                papier.AddAttribute(25, "ChildContent", (RenderFragment)(form =>
                {
                    form.OpenComponent<MudTextField<string>>(26);
                    form.AddComponentParameter(27, "Label", Text.L("E-Mail", "Email"));
                    form.AddComponentParameter(28, "Variant", Variant.Outlined);
                    form.AddComponentParameter(29, "InputType", InputType.Email);
                    // Immediate makes the value update on each keystroke, so the button's enabled
                    // state follows the typing instead of waiting for the field to lose focus.
                    form.AddComponentParameter(30, "Immediate", true);
                    form.AddComponentParameter(31, "Disabled", _busy);
                    form.AddComponentParameter(32, "autocomplete", "username");
                    form.AddComponentParameter(33, "Value", _email);
                    form.AddComponentParameter(34, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, v => { _email = v; }));
                    form.CloseComponent();

                    form.OpenComponent<MudTextField<string>>(36);
                    form.AddComponentParameter(37, "Label", Text.L("Passwort", "Password"));
                    form.AddComponentParameter(38, "Variant", Variant.Outlined);
                    form.AddComponentParameter(39, "InputType", InputType.Password);
                    form.AddComponentParameter(40, "Immediate", true);
                    form.AddComponentParameter(41, "Disabled", _busy);
                    form.AddComponentParameter(42, "autocomplete", "current-password");
                    form.AddComponentParameter(43, "OnKeyDown",
                        EventCallback.Factory.Create<KeyboardEventArgs>(this, TasteAsync));
                    form.AddComponentParameter(44, "Value", _passwort);
                    form.AddComponentParameter(45, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, v => { _passwort = v; }));
                    form.CloseComponent();

                    // The server field is left out of the render tree entirely while collapsed,
                    // but its value stays in _server.
                    if (_erweitert)
                    {
                        form.OpenComponent<MudTextField<string>>(46);
                        form.AddComponentParameter(47, "Label", Text.L("Server", "Server"));
                        form.AddComponentParameter(48, "Variant", Variant.Outlined);
                        form.AddComponentParameter(49, "InputType", InputType.Url);
                        form.AddComponentParameter(50, "Immediate", true);
                        form.AddComponentParameter(51, "Disabled", _busy);
                        form.AddComponentParameter(52, "HelperText",
                            Text.L("Nur ändern, wenn MelteTor es Ihnen sagt.", "Only change this if MelteTor tells you to."));
                        form.AddComponentParameter(53, "Value", _server);
                        form.AddComponentParameter(54, "ValueChanged",
                            EventCallback.Factory.Create<string>(this, v => { _server = v; }));
                        form.CloseComponent();
                    }

                    if (_fehler.Length > 0)
                    {
                        form.OpenComponent<MudAlert>(55);
                        form.AddComponentParameter(56, "Severity", Severity.Error);
                        form.AddComponentParameter(57, "Dense", true);
                        form.AddAttribute(58, "ChildContent", (RenderFragment)(t => t.AddContent(59, _fehler)));
                        form.CloseComponent();
                    }

                    form.OpenElement(60, "div");
                    form.AddAttribute(61, "class", "d-flex align-center gap-2");
                    form.OpenComponent<MudButton>(62);
                    form.AddComponentParameter(63, "Variant", Variant.Filled);
                    form.AddComponentParameter(64, "Color", MudBlazor.Color.Primary);
                    form.AddComponentParameter(65, "StartIcon", Icons.Material.Filled.Login);
                    form.AddComponentParameter(66, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, AnmeldenAsync));
                    // Whitespace-only email counts as empty because it is trimmed, but a password
                    // made only of spaces still enables the button.
                    form.AddComponentParameter(67, "Disabled", _busy || _email.Trim().Length == 0 || _passwort.Length == 0);
                    form.AddAttribute(68, "ChildContent", (RenderFragment)(t =>
                        t.AddContent(69, Text.L("Anmelden", "Sign in"))));
                    form.CloseComponent();
                    form.OpenComponent<MudSpacer>(71);
                    form.CloseComponent();
                    form.OpenComponent<MudButton>(73);
                    form.AddComponentParameter(74, "Variant", Variant.Text);
                    form.AddComponentParameter(75, "Size", MudBlazor.Size.Small);
                    form.AddComponentParameter(76, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => { _erweitert = !_erweitert; }));
                    form.AddAttribute(77, "ChildContent", (RenderFragment)(t =>
                        t.AddContent(78, _erweitert
                            ? Text.L("Weniger", "Less")
                            : Text.L("Server", "Server"))));
                    form.CloseComponent();
                    form.CloseElement();

                    // Shown only while a request is running; because the handler is async, the
                    // page renders once when it first awaits and again when it finishes.
                    if (_busy)
                    {
                        form.OpenComponent<MudProgressLinear>(79);
                        form.AddComponentParameter(80, "Indeterminate", true);
                        form.AddComponentParameter(81, "Color", MudBlazor.Color.Primary);
                        form.CloseComponent();
                    }
                }));
                papier.CloseComponent();
            }));
            seite.CloseComponent();

            // A caption below the form for users who have no account yet.
            seite.OpenComponent<MudText>(83);
            seite.AddComponentParameter(84, "Typo", Typo.caption);
            seite.AddComponentParameter(85, "Class", "mud-text-secondary d-block mt-4 text-center");
            seite.AddAttribute(86, "ChildContent", (RenderFragment)(t =>
                t.AddContent(87, Text.L(
                    "Noch kein Konto? Auf site-one.example, site-two.example oder einer anderen 141-Seite „Kostenlos starten“ – das Konto gilt für alle.",
                    "No account yet? Use “Start for free” on site-one.example, site-two.example or any other 141 site – the account works for all of them."))));
            seite.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
