/*
 * One visual step of a product's cycle: on start it spawns its effect as a child, and it can keep
 * a single icon floating above itself.
 */
using UnityEngine;

public class ProductProgress : MonoBehaviour
{
	public Transform p_progressEffect;
	public Transform p_productProgressIcon;
	
	public Vector3 offset_icon = new Vector3(0, 1.2f, 0);
	
	private Transform _currentIcon;
	
	private void Start()
	{
		if (p_progressEffect)
		{
			Transform ts = Instantiate(p_progressEffect, transform.position, transform.rotation) as Transform;
			ts.parent = transform;
		}
	}
	
	public void showIcon(Transform p_icon)
	{
		// Icons appear only in the current player's shop. A null icon leaves any existing icon in
		// place, and a new one replaces the old.
		if (!GameData.IsCurrentPlayerShop()){return;}
		
		if (p_icon != null)
		{
			if (_currentIcon)
			{
				Destroy(_currentIcon.gameObject);
			}
			
			_currentIcon = Instantiate(p_icon) as Transform;
			_currentIcon.parent = transform;
			_currentIcon.localPosition = offset_icon;
		}
	}
	
	public void showIcon()
	{
		showIcon(p_productProgressIcon);
	}
}
