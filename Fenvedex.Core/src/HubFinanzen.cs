/*
 * Declares two immutable positional records: a single payment entry, and a snapshot that combines
 * totals, counts and lists, including a list of those payment entries.
 */
namespace Fenvedex.Core;

/// <summary>
/// Each entry has string identifiers and texts, a long amount and a payment timestamp, and is
/// compared by value.
/// </summary>
public sealed record HubZahlung(string KundeId, string Kunde, string Text, long Betrag, DateTime Bezahlt, string Rechnung);

/// <summary>
/// Amount fields are long and count fields are int; record equality compares the four lists with
/// their own Equals, which for ordinary lists compares references, not contents.
/// </summary>
public sealed record HubFinanzen(
  long Mrr,
  long Arr,
  long Arpu,
  long UmsatzMonat,
  long UmsatzVormonat,
  long UmsatzJahr,
  long UmsatzVorjahr,
  long UmsatzGesamt,
  long Verlaengerungen30,
  int Kunden,
  int KundenNeu30,
  int Zahlend,
  int Abos,
  int Testphasen,
  int TestsGestartet,
  int TestsUmgewandelt,
  int Ausgelaufen30,
  int Instanzen,
  int OffeneBestellungen,
  IReadOnlyList<HubMonat> Monate,
  IReadOnlyList<HubProduktZahlen> Produkte,
  IReadOnlyList<HubVerlaengerung> Anstehend,
  IReadOnlyList<HubZahlung> Zahlungen
);
