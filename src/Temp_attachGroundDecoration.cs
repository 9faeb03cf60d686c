using UnityEngine;

/// <summary>
/// Editor context-menu helper that equips each direct child with GroundDecoration,
/// SimpleSelectableItem and a note marker 0.8 units above it, then links each GroundDecoration to a
/// selectable item.
/// </summary>
public class Temp_attachGroundDecoration : MonoBehaviour {

	[ContextMenu("attach scripts")]
	void attach()
	{
		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		foreach(Transform m in childTransforms){
			// The array also holds this transform and deeper descendants; only direct children
			// pass this check.
			if(m.parent == transform)
			{
				m.gameObject.AddComponent<GroundDecoration>();
				SimpleSelectableItem ssi = m.gameObject.AddComponent<SimpleSelectableItem>();
				ssi.renderer = m.GetComponent<Renderer>();

				GameObject go = new GameObject();
				go.name = "pt_normalNote";
				go.transform.parent = m;
				go.transform.localPosition = new Vector3(0,0.8f,0);
				go.transform.localEulerAngles = Vector3.zero;
				ssi.pt_normalNote = go.transform;
			}
		}
		
		// Linking runs as a second pass, once every child has its components;
		// GetComponentInChildren checks the child itself first.
		foreach(Transform m in childTransforms){
			if(m.parent == transform)
			{
				m.gameObject.GetComponent<GroundDecoration>().simpleSelectableItem = m.GetComponentInChildren<SimpleSelectableItem>();
			}
		}
	}
}
