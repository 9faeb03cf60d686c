/*
 * A text label whose scale follows the main camera's orthographic size and whose visibility is
 * also controlled by the static MasterEnabled switch.
 */
using UnityEngine;

public class ItemNote : MonoBehaviour
{
	public static bool MasterEnabled = true;
	private static float _OriginalOrthoSize = 2.5f;
	
	private Vector3 _originalScale;
	
	public TextMesh[] tm_texts;
	public int numCharsPerLine = 18;
	
	private void Awake()
	{
		_originalScale = transform.localScale;
	}
	
	public void enable(bool f)
	{
		// The note is shown only if both the argument and MasterEnabled are true.
		gameObject.SetActiveRecursively(f && MasterEnabled);
	}
	
	public void setText(int index, string s)
	{
		setText(index, s, true);
	}
	
	public void setText(int index, string s, bool wordWrap)
	{
		if(wordWrap)
		{
			tm_texts[index].text = LocalizedTextUtils.WordWrap(s, numCharsPerLine);
		}
		else
		{
			tm_texts[index].text = s;
		}		
	}
	
	private void LateUpdate()
	{
		// The scale grows with the camera's zoom: at orthographic size 5 the note is twice its
		// Awake scale, so it keeps a constant on-screen size.
		transform.localScale = _originalScale * (Camera.main.orthographicSize / _OriginalOrthoSize);
	}
}
