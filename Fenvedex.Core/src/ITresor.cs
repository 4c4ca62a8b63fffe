/*
 * Key-value store of strings: asynchronous read (which may yield null) and write, plus synchronous
 * removal.
 */
namespace Fenvedex.Core;

public interface ITresor
{
    Task<string?> LesenAsync(string schluessel);
    Task SchreibenAsync(string schluessel, string wert);
    void Entfernen(string schluessel);
}
