/*
 * A Unity ScriptableObject asset that stores the bundle version, bundle identifiers and an Android
 * version code.
 */
using UnityEngine;

#pragma warning disable 169

public class RuntimePlayerSettingsInstance : ScriptableObject
{
    public string bundleVersion;
    public string bundleIdentifier;
    public int androidBundleVersionCode;
    public string iPhoneBundleIdentifier;
}
