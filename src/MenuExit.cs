/*
 * Holds a menu name and the reason it was closed, and gives both back as a string dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuExit
{
    public string menu;
    public string exitReason;

    public MenuExit(string menu, string exitReason)
    {
        this.menu = menu;
        this.exitReason = exitReason;
    }

    public Dictionary<string, string> asDictionary()
    {
        // Each call builds a new dictionary, so callers can add keys to it.
        return new Dictionary<string, string> { { "Dialog", menu }, { "ExitReason", exitReason } };
    }
}
