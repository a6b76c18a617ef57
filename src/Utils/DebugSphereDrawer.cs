using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects debug points (e.g. the floor of a furniture's terrain region) for inspection.
/// </summary>
public class DebugSphereDrawer : MonoBehaviourSingleton<DebugSphereDrawer>
{
    public List<DebugSphere> debugSpheres = new List<DebugSphere>();
}

public class DebugSphere
{
    public Vector3 position;

    public DebugSphere(Vector3 position) {
        this.position = position;
    }
}
