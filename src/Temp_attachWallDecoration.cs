using UnityEngine;

/// <summary>
/// Editor context-menu helper for wall decorations: direct children get WallDecoration, and deeper
/// descendants get SimpleSelectableItem with a note marker. A second pass links each direct child's
/// WallDecoration to the first selectable item in its subtree, and the "temp" menu repeats only
/// that linking.
/// </summary>
public class Temp_attachWallDecoration : MonoBehaviour {
	
	[ContextMenu("attach scripts")]
	void attach()
	{
		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		foreach(Transform m in childTransforms){
			if(m.parent == transform)
			{
				m.gameObject.AddComponent<WallDecoration>();
			}
			else if(m.parent != transform && m != transform)
			{
				SimpleSelectableItem ssi = m.gameObject.AddComponent<SimpleSelectableItem>();
				ssi.renderer = m.GetComponent<Renderer>();
				
				GameObject go = new GameObject();
				go.name = "pt_normalNote";
				go.transform.parent = m;
				go.transform.localPosition = new Vector3(0,0.8f,0);
				go.transform.localEulerAngles = Vector3.zero;
				// The marker is placed relative to the descendant and then moved under its parent;
				// reparenting keeps its world position.
				go.transform.parent = m.parent;
				ssi.pt_normalNote = go.transform;
			}

		}
		
		foreach(Transform m in childTransforms){
			if(m.parent == transform)
			{
				m.gameObject.GetComponent<WallDecoration>().simpleSelectableItem = m.GetComponentInChildren<SimpleSelectableItem>();
			}
		}
	}

	[ContextMenu("temp")]
	void temp()
	{

		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		foreach(Transform m in childTransforms){
			if(m.parent == transform)
			{
				m.gameObject.GetComponent<WallDecoration>().simpleSelectableItem = m.GetComponentInChildren<SimpleSelectableItem>();
			}
		}
	}
}
