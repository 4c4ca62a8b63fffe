/*
 * Declares immutable records for hub data: an account with its session, instances and their
 * entries, monthly and per-product figures, due renewals and a jump address. It also declares
 * Ergebnis<T>, a generic result that carries either a value or an error code with an optional
 * message.
 */
using System;
using System.Collections.Generic;

namespace Fenvedex.Core;

public sealed record HubUebersicht(
    HubKonto Konto, IReadOnlyList<HubInstanz> Instanzen,
    IReadOnlyList<HubInstanz> Weitere, int WeitereGesamt);

public sealed record HubKonto(string Name, string Email, bool Betreiber);

public sealed record HubSitzung(string Token, HubKonto Konto);

// Naechster ist der nächste datierte Eintrag der Instanz, sonst null.
public sealed record HubInstanz(
    Guid Id, string Name, string Kurzname, string Produkt, string ProduktName,
    string Rolle, string Inhaber, bool Gesperrt, int Anzahl, HubEintrag Naechster);

public sealed record HubEintrag(string Name, DateTime Beginn, DateTime? Ende);

public sealed record HubSprung(string Adresse);

public sealed record Ergebnis<T>(T Wert, string Fehler = null, string Meldung = null)
{
    /// <summary>
    /// Ok needs both no error and a non-null value, so Gut(null) for a reference type still reports
    /// failure.
    /// </summary>
    public bool Ok => Fehler == null && Wert != null;

    public static Ergebnis<T> Gut(T wert) => new(wert);

    /// <summary>
    /// The value is default(T), so for reference types Ok stays false even if fehler is null.
    /// </summary>
    public static Ergebnis<T> Schlecht(string fehler, string meldung = null)
        => new(default, fehler, meldung);
}

public sealed record HubMonat(string Name, long Umsatz, int NeueKunden);

public sealed record HubProduktZahlen(
    string Produkt, long Monat, long Jahr, long Gesamt,
    long Mrr, int Abos, int Testphasen, int Instanzen);

public sealed record HubVerlaengerung(
    string KundeId, string Kunde, string Produkt,
    DateTime Faellig, long Betrag);
