namespace Fenvedex.Core;

/// <summary>
/// Ein Kunde des Hubs mit Stammdaten, Kennzahlen und weiteren Adressen.
/// </summary>
public sealed record HubKunde(
    string Id,
    string Email,
    string Name,
    string Firma,
    string Ort,
    string Land,
    DateTime Seit,
    int Instanzen,
    int Abos,
    int Testphasen,
    long Mrr,
    long Umsatz,
    DateTime? LetzteZahlung,
    IReadOnlyList<string> WeitereEmails,
    bool Betreiber,
    bool Test)
{
    /// <summary>Firma, sonst Name, sonst die Adresse.</summary>
    public string Anzeige =>
        !string.IsNullOrWhiteSpace(Firma) ? Firma
        : Name.Length > 0 ? Name
        : Email;
}

/// <summary>
/// Eine Lizenz des Kunden an einem Produkt.
/// </summary>
public sealed record HubLizenz(
    string Produkt,
    string ProduktName,
    string Status,
    bool Test,
    DateTime Ausgestellt,
    DateTime? Bis);

/// <summary>
/// Die Kunden-Sicht eines einzelnen Empfaengers: der Kunde samt
/// Instanzen, Lizenzen und Zahlungen.
/// </summary>
public sealed record HubKundeDetail(
    HubKunde Kunde,
    IReadOnlyList<HubInstanz> Instanzen,
    IReadOnlyList<HubLizenz> Lizenzen,
    IReadOnlyList<HubZahlung> Zahlungen);
