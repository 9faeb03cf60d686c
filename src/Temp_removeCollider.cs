using UnityEngine;

/// <summary>
/// Editor context-menu helper that immediately destroys every active Collider on this object and
/// its children.
/// </summary>
public class Temp_removeCollider : MonoBehaviour {

	[ContextMenu("Remove Colliders")]
	void removeC()
	{
		Collider[] cs = GetComponentsInChildren<Collider>();

		foreach(Collider c in cs)
		{
			DestroyImmediate(c);
		}
	}
}
