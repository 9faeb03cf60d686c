/*
 * Facility that holds at most one placed object on its attach point. It tracks the chairs that
 * claimed it through Chair.checkAndSetBelongTo, up to maxNumChairsToOwn. init empties the
 * owned-chair list. Staff assignment works the same way as in HostTable.
 */
using UnityEngine;
using System.Collections.Generic;

public class Table : NormalFacility, StaffServeable
{
	public AttachPoint attachPoint;
	
	[HideInInspector]
	public TablePlaceable objectServed; // specific sit down is handled by Chair class

	public StaffDutyStatus	staffDutyStatus;
	
	public int maxNumChairsToOwn = 1; 
	[HideInInspector]
	public List<Chair> ownedChairs = new List<Chair>();
	
	public void init()
	{
		ownedChairs = new List<Chair>();
	}
	
	public bool doesTableHaveAnyChair()
	{
		return ownedChairs != null && ownedChairs.Count > 0;
	}
	
	/// <summary>
	/// The object is reparented to the attach point with zeroed local position and rotation. A
	/// second object is refused with a warning while one is served.
	/// </summary>
	public void putObjectOnTable(TablePlaceable tp)
	{
		if (objectServed != null)
		{
			Debug.LogWarning("Table already serving object");
			return;
		}
		
		Transform tpt = tp.getTransform();
		tpt.parent = attachPoint.transform;
		tpt.localEulerAngles = Vector3.zero;
		tpt.localPosition = Vector3.zero;
		
		objectServed = tp;
	}
	
	public void removeObjectFromTable()
	{
		// The served object is destroyed and the slot cleared, so a new object can be put on the
		// table.
		if (objectServed != null)
		{
			objectServed.destroy();
			objectServed = null;
		}
	}
	
	// StaffServeable
	public void setStaffOnDuty(Staff s, bool isAtSite)
	{
		staffDutyStatus.staffOnDuty = s;
		staffDutyStatus.isDutyStaffAtSite = isAtSite;
	}
	
	public void setStaffAtSite(bool b)
	{
		staffDutyStatus.isDutyStaffAtSite = b;
	}
	
	public bool isStaffAtSite()
	{
		return isStaffOnDuty() && staffDutyStatus.isDutyStaffAtSite;
	}
	
	public bool isStaffOnDuty()
	{
		return staffDutyStatus.staffOnDuty != null;
	}
}
