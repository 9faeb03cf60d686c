/*
 * Editor helper run from the component's context menu. Each assigned prefab is instantiated under
 * a scene object found by a fixed name, at zero local offset and rotated 90 degrees about X. A
 * prop is skipped when its prefab or anchor object is missing, and each run adds another copy.
 */
using UnityEngine;

public class PropAttacher : MonoBehaviour {

	public Transform	prefab_customerProp;
	public Transform	prefab_petProp;
	public Transform 	prefab_petTail;

	[ContextMenu("Attach Props")]
	void attachProps() {
		GameObject dummyObj;
		Transform obj;

		if (prefab_customerProp) {
			dummyObj = GameObject.Find ("Dummy_customer_props");
			if(dummyObj) {
				obj = Instantiate(prefab_customerProp) as Transform;
				obj.parent = dummyObj.transform;
				obj.localPosition = Vector3.zero;
				obj.localEulerAngles = new Vector3(90f, 0f, 0f);
			}
		}

		if (prefab_petProp) {
			dummyObj = GameObject.Find ("Dummy_pet_ear");
			if(dummyObj) {
				obj = Instantiate(prefab_petProp) as Transform;
				obj.parent = dummyObj.transform;
				obj.localPosition = Vector3.zero;
				obj.localEulerAngles = new Vector3(90f, 0f, 0f);
			}
		}

		if (prefab_petTail) {
			dummyObj = GameObject.Find ("Dummy_pet_tail");
			if(dummyObj) {
				obj = Instantiate(prefab_petTail) as Transform;
				obj.parent = dummyObj.transform;
				obj.localPosition = Vector3.zero;
				obj.localEulerAngles = new Vector3(90f, 0f, 0f);
			}
		}
	}
}
