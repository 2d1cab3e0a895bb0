using System.IO;
using UnityEngine;

/// <summary>
/// Texts kept between runs, one file per key in the folder StringCache under the persistent data
/// path; "Settings" holds the settings JSON laid over the defaults.
/// </summary>
public class StringCache
{
    private static string Folder()
    {
        return Path.Combine(Application.persistentDataPath, "StringCache");
    }

    /// <summary>
    /// The cached text, or null when the key was never cached.
    /// </summary>
    public string Get(string key)
    {
        string path = Path.Combine(Folder(), key);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }
}
