/*
 * A static saving switch, plus a BoxCollider-bound component referencing a target and a group.
 */
using UnityEngine;
public static class ToggleEditorSaving {	
	public static bool resourceSaving = false;
}

[RequireComponent (typeof(BoxCollider))]
public class StructureSaver : MonoBehaviour {
	public GameObject targetToSave;
	public StructureGroup toLoad;
}
