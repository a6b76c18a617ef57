using System.IO;

/// <summary>
/// Reads and writes the world prefs file, WorldPlayerPrefs.json in WorldSupervisor.directory.
/// </summary>
public class FilesLoader
{
    public const string WORLD_PLAYER_PREFS_FILE = "WorldPlayerPrefs.json";

    public string GetWorldPlayerPrefsPath()
    {
        return Path.Combine(WorldSupervisor.directory, WORLD_PLAYER_PREFS_FILE);
    }

    public void SaveWorldPlayerPrefsJSONText(string json, bool append)
    {
        if (append)
            File.AppendAllText(GetWorldPlayerPrefsPath(), json);
        else
            File.WriteAllText(GetWorldPlayerPrefsPath(), json);
    }

    /// <summary>
    /// Null when the world has no prefs file yet.
    /// </summary>
    public string LoadWorldPlayerPrefsJSONText()
    {
        return File.Exists(GetWorldPlayerPrefsPath()) ? File.ReadAllText(GetWorldPlayerPrefsPath()) : null;
    }
}
