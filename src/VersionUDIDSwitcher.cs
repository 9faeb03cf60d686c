/*
 * Shows the version on a text mesh and swaps it with the device UDID, or back again, when a touch
 * is held for triggerTime seconds.
 */
using UnityEngine;

public class VersionUDIDSwitcher : MonoBehaviour {
	public TextMesh tm_version;
	string _originalText;
	public float triggerTime = 3f;
	bool _isShowingVersion = true;
	/// <summary>
	/// Infinity means no swap is pending; a touch sets a deadline, and lifting or cancelling clears
	/// it.
	/// </summary>
	float _nextToggleTime = Mathf.Infinity;
	// Use this for initialization
	void Awake () {
		tm_version.text = "v" + CurrentPlatformSetting.version;
		_originalText = tm_version.text;
	}
	
	void FingerBegin(FingerTouch fingerTouch) {
		_nextToggleTime = Time.time + triggerTime;
	}
	
	void FingerEnd(FingerTouch fingerTouch) {
		_nextToggleTime = Mathf.Infinity;
	}
	
	void FingerCancel() {
		_nextToggleTime = Mathf.Infinity;
	}
	
	// Update is called once per frame
	void Update () {
		checkToggle();
	}
	
	void checkToggle() {
		if(Time.time >= _nextToggleTime) {
			if(_isShowingVersion) {
				showUDID();
			}
			else {
				tm_version.text = _originalText;
			}
			
			_isShowingVersion = !_isShowingVersion;
			// Clearing the deadline means one long hold swaps only once, and the next swap needs a
			// new touch.
			_nextToggleTime = Mathf.Infinity;
		}
	}
	
	void showUDID() {
		tm_version.text = CrossPlatformManager.GetUDID();
	}
}
