/*
 * Cycles the shared material's main texture offset through the offsets array, one step every
 * interval seconds. The index advances before use, so three offsets show 1, 2, 0, 1 and so on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TextureOffsetSwitcher : MonoBehaviour {

	public Vector2[] offsets;
	
	public Renderer renderer;
	
	public float interval = 0.2f;

	private int _index;
	
	void Start()
	{
		StartCoroutine(switchOffset());
	}
	
	IEnumerator switchOffset()
	{
		while(true)
		{
			_index++;
			if(_index == offsets.Length)
			{
				_index = 0;
			}
			
			renderer.sharedMaterial.SetTextureOffset("_MainTex", offsets[_index]);
			
			yield return new WaitForSeconds(interval);
		}
	}
}
