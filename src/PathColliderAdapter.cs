/*
 * Shrinks the box collider to downSize in Awake until the store's initial path check finishes,
 * then restores it with x and z capped at 0.9. Example: an original size of (2, 1, 0.5) becomes
 * (0.9, 1, 0.5).
 */
using UnityEngine;

public class PathColliderAdapter : MonoBehaviour {

	private Vector3 _originalSize;
	
	public bool useScaledDownColliderAtWake = true;
	
	public Vector3 downSize = new Vector3(0.1f, 1f, 0.1f);
	
	void Awake()
	{
		_originalSize = (collider as BoxCollider).size;
		
		Store.InitialPathCheckCompleted += storePathCheckCompleted;
		
		if(useScaledDownColliderAtWake)
		{
			scaleDown();
		}
	}
	
	void storePathCheckCompleted()
	{
		backToNormalScale();
	}
	
	public void scaleDown()
	{
		(collider as BoxCollider).size = downSize;
	}
	
	public void backToNormalScale()
	{
		(collider as BoxCollider).size = new Vector3(
			_originalSize.x >= 1? 0.9f : _originalSize.x,
			_originalSize.y,
			_originalSize.z >= 1? 0.9f : _originalSize.z
			);
	}
		
	void OnDestroy()
	{
		// Store's event is static, so without this it would keep calling a destroyed component.
		Store.InitialPathCheckCompleted -= storePathCheckCompleted;
	}
}
