/*
 * Reads chunk indices and JSON for saved transforms from WorldPlayerPrefs. GetJSON reloads the
 * file before each read. SaveJSON only updates WorldPlayerPrefs in memory, so data reaches disk
 * only when WorldPlayerPrefs.Save is called.
 */
using UnityEngine;
using Common.Model;
using WorldGenerator;

[CreateAssetMenu(fileName = "STModule", menuName = "SaveTransformsModule/STModule")]
public class STModule : AbstractSTModule
{
    protected override IVector3Index GetIndex(Common.Model.Settings settings)
    {
        return new ChunkIndex(settings.GetInt(INDEX_X), settings.GetInt(INDEX_Y), settings.GetInt(INDEX_Z));
    }

    protected override string GetJSON(string key)
    {
        WorldPlayerPrefs.get.Load();
        if (WorldPlayerPrefs.get.HasString(key))
        {
            return WorldPlayerPrefs.get.GetString(key);
        }
        return null;
    }

    protected override void SaveJSON(string key, string json)
    {
        WorldPlayerPrefs.get.SetString(key, json);
    }
}
