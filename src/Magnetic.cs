using UnityEngine;

/// <summary>
/// While active, pulls the objects on layers within range towards itself (RewardMagnet's coins,
/// which it collects when they reach its trigger).
/// </summary>
public class Magnetic : MonoBehaviour
{
	public LayerMask layers;
	
	public float range = 5f;
	
	/// <summary>
	/// World units per second.
	/// </summary>
	public float pullSpeed = 4f;
	
	private bool _isActive = false;
	
	public void activate(bool b)
	{
		_isActive = b;
	}
	
	void Update()
	{
		if(!_isActive)
		{
			return;
		}
		foreach(Collider c in Physics.OverlapSphere(transform.position, range, layers.value))
		{
			// Moves at most step towards the magnet, without passing it.
			float step = pullSpeed * Time.deltaTime;
			float dist = Vector3.Distance(c.transform.position, transform.position);
			c.transform.position = Vector3.Lerp(c.transform.position, transform.position, dist > step ? step / dist : 1f);
		}
	}
}
