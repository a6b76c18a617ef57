/*
 * Destroys a GameObject unless it is null or already destroyed.
 */
using UnityEngine;

public static class DestroyUtil
{
    public static void DestroyIfNotNull(GameObject obj) {
        if (obj != null) {
            Object.Destroy(obj);
        }
    }
}
