/*
 * Button for one FunctionalItemType that swaps its own texture and its icon texture between
 * available and unavailable. The state depends on whether the manager holds any item of that type,
 * and it refreshes on every register and remove event. A touch raises the static OnPressed only
 * when such an item exists, and FunctionalItemManager listens for that event.
 */
using UnityEngine;

public class FunctionalItemBtn : GUI3D 
{
	public FunctionalItemType	itemType;
	
	public Texture				btn_available;
	public Texture				btn_unavailable;
	
	public Texture				t_available;
	public Texture				t_unavailable;
	
	public Renderer				iconRen;
	
	public static event System.Action<FunctionalItemType> OnPressed;
	
	void Start()
	{
		addListeners();
		setIcon();
	}
	
	void OnDestroy()
	{
		removeListeners();
	}
	
	private void addListeners()
	{
		FunctionalItemManager.OnFunctionalItemRegistered += onFunctionalItemRegistered;
		FunctionalItemManager.OnFunctionalItemRemoved += onFunctionalItemRemoved;
	}
	
	private void removeListeners()
	{
		FunctionalItemManager.OnFunctionalItemRegistered -= onFunctionalItemRegistered;
		FunctionalItemManager.OnFunctionalItemRemoved -= onFunctionalItemRemoved;
	}
	
	private void onFunctionalItemRegistered(FunctionalItem item)
	{
		setIcon();
	}
	
	private void onFunctionalItemRemoved(FunctionalItem item)
	{
		setIcon();
	}
	
	public void setIcon()
	{
		// Null comes back both for a type that was never registered and for one whose items were
		// all removed.
		if (FunctionalItemManager.GetFunctionalItem(itemType) == null)
		{
			iconRen.material.mainTexture = t_unavailable;
			renderer.material.mainTexture = btn_unavailable;
		}
		else
		{
			iconRen.material.mainTexture = t_available;
			renderer.material.mainTexture = btn_available;			
		}
	}
	
	private void FingerBegin(FingerTouch fingerTouch)
	{
		if (FunctionalItemManager.GetFunctionalItem(itemType) != null && OnPressed != null)
		{
			OnPressed(itemType);
		}
	}
}
