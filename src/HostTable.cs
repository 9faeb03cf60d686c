/*
 * Host station facility that customers enter through entrance points and that a staff member can
 * be assigned to. init must run before getAvailableEntrancePoints returns a list. Only points
 * whose blocking has been checked and found clear are kept. Staff assignment lives in
 * staffDutyStatus.
 */
using UnityEngine;
using System.Collections.Generic;

public class HostTable : NormalFacility, Enterable, Stayable, StaffServeable 
{
	public List<EntrancePoint> 	entrancePoints;
	public StayPoint 			stayPoint;
	public Transform			focusPoint;
	
	[HideInInspector]
	public List<EntrancePoint> 	availableEntrancePoints;
	[HideInInspector]
	public EntrancePoint		closestAvailableEntrancePointToDoor;
	
	public StaffDutyStatus		staffDutyStatus;
	
	public void init()
	{
		fetchAvailableEntrancePoints();
	}
	
	// Stayable
	public StayPoint getStayPoint()
	{
		return stayPoint;
	}
	
	//Enterable:
	public List<EntrancePoint> getEntrancePoints()
	{
		return entrancePoints;
	}
	
	public void fetchAvailableEntrancePoints()
	{
		availableEntrancePoints = new List<EntrancePoint>();
		foreach (EntrancePoint ep in entrancePoints)
		{
			if (ep.checkedBlocking && !ep.isBlocked)
			{
				availableEntrancePoints.Add(ep);
			}
		}
	}
	
	public List<EntrancePoint> getAvailableEntrancePoints()
	{
		return availableEntrancePoints;
	}
	
	// StaffServeable
	public void setStaffOnDuty(Staff s, bool isAtSite)
	{
		// Passing a null staff clears the duty.
		staffDutyStatus.staffOnDuty = s;
		staffDutyStatus.isDutyStaffAtSite = isAtSite;
	}
	
	public void setStaffAtSite(bool b)
	{
		staffDutyStatus.isDutyStaffAtSite = b;
	}
	
	/// <summary>
	/// At-site counts only while a staff is assigned, so a leftover isDutyStaffAtSite flag is
	/// ignored once staffOnDuty is null.
	/// </summary>
	public bool isStaffAtSite()
	{
		return isStaffOnDuty() && staffDutyStatus.isDutyStaffAtSite;
	}
	
	public bool isStaffOnDuty()
	{
		return staffDutyStatus.staffOnDuty != null;
	}
}
