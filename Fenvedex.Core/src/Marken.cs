/*
 * Fixed catalogue of product brands, looked up by product code. Its order also ranks products for
 * sorting, and an unknown code still gets a neutral entry.
 */
namespace Fenvedex.Core;

public static class Marken
{
    /// <summary>
    /// List order matters: Rang returns an entry's index, so this sequence sets the order of
    /// product groups on the start page.
    /// </summary>
    public static readonly IReadOnlyList<Marke> Alle = new[]
    {
        new Marke("gym141",      "Gym141",      "#f2c14e", "#8a5f00", "#fdf3dc", "Vereine & Gyms"),
        new Marke("event141",    "Event141",    "#e63946", "#c81d2c", "#fdecee", "Events & Turniere"),
        new Marke("video141",    "Video141",    "#ea580c", "#c2410c", "#fff1e8", "Videoanalyse"),
        new Marke("ticket141",   "Ticket141",   "#14b8a6", "#0b7f73", "#e6f7f5", "Tickets & Einlass"),
        new Marke("task141",     "Task141",     "#4d8dff", "#2563eb", "#eaf2ff", "Aufgaben"),
        new Marke("test141",     "Test141",     "#7c3aed", "#7c3aed", "#f3edfe", "Tests & Prüfungen"),
        new Marke("academy141",  "Academy141",  "#0f766e", "#0f766e", "#e7f4f2", "Kurse & Lernen"),
        new Marke("contract141", "Contract141", "#6366f1", "#4f46e5", "#eef0fe", "Verträge & Rechnungen"),
    };

    public static Marke Fuer(string code)
    {
        // The code desk141 has no entry of its own and resolves to the contract141 brand.
        code = code == "desk141" ? "contract141" : code;
        return Alle.FirstOrDefault(m => m.Code == code)
               ?? new Marke(code, code, "#475569", "#334155", "#f1f5f9", "");
    }

    public static int Rang(string code)
    {
        // Linear search. An unknown code gets Alle.Count, here 8, so it sorts after every listed
        // brand; task141 ranks 4.
        for (var i = 0; i < Alle.Count; i++) if (Alle[i].Code == code) return i;
        return Alle.Count;
    }
}
