/*
 * Lazily created single settings store for world data, written to and read from a local JSON file
 * through FilesLoader. Load merges the file's values into the existing instance rather than
 * replacing it. STModule calls Load before each read and writes values without saving, so Save
 * must be called to persist them.
 */
using Common.Model;
using Common.Utils;
using UnityEngine;

public class WorldPlayerPrefs : Settings
{
    private static WorldPlayerPrefs instance;

    public static WorldPlayerPrefs get
    {
        get
        {
            if (instance == null)
            {
                instance = new WorldPlayerPrefs();
            }
            return instance;
        }
    }

    public void Save()
    {
        FilesLoader loader = new FilesLoader();
        SerializableSettings serializableSettings = ToSerializableSettings();
        string JSONText = JSONHelper.ToJSON(serializableSettings, 0, true);
        loader.SaveWorldPlayerPrefsJSONText(JSONText, false);
        Debug.Log($"Saved WorldPlayerPrefs to local files: {WorldSupervisor.directory.Trim()}");
    }

    /// <summary>
    /// An empty or missing file leaves the current values unchanged.
    /// </summary>
    public void Load()
    {
        FilesLoader loader = new FilesLoader();
        string JSONText = loader.LoadWorldPlayerPrefsJSONText();
        if (string.IsNullOrEmpty(JSONText))
        {
            return;
        }
        Deserialize(JSONText);
    }

    /// <summary>
    /// AppendSettingsFrom merges the parsed values into this instance. A parse that yields null
    /// only logs an error, and the current values stay as they were.
    /// </summary>
    private void Deserialize(string jsonText)
    {
        Settings.SerializableSettings serializableSettings = JSONHelper.Deserialize<Settings.SerializableSettings>(jsonText);
        if (serializableSettings != null)
        {
            AppendSettingsFrom(Settings.FromSerializableSettings(serializableSettings));
        }
        else
        {
            Debug.LogError("Could not load WorldPlayerPrefs from file.");
        }
    }
}
