/*
 * Links a chair to a table found by a small physics overlap probe, and works out which of its
 * entrance points are usable and which is nearest the door. fetchAvailableEntrancePoints keeps
 * only points whose checkedBlocking is set and isBlocked is clear, so points not yet checked are
 * left out. init stores the door, rebuilds that list and then picks the nearest point, which is
 * null when the list is empty. Every table lookup, at the front point or at an entrance point,
 * goes through getTableAt.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chair : NormalFacility, Enterable
{
	public Table 				belongTo;
	public bool					isOccupied;
	
	[HideInInspector]
	public List<EntrancePoint> 	availableEntrancePoints;
	[HideInInspector]
	public EntrancePoint 		closestAvailableEntrancePointToDoor;

	public StayPoint 			stayPoint;
	public Transform  			tablePoint;
	public LayerMask 			checkTableMask;
	
	public List<EntrancePoint> 	entrancePoints;
	
	private Transform			_door;
	
	public void init(Transform door)
	{
		_door = door;
		fetchAvailableEntrancePoints();
		closestAvailableEntrancePointToDoor = findClosestAvailableEntrancePointTo(_door);
	}
	
	/// <summary>
	/// A table whose ownedChairs.Count already equals maxNumChairsToOwn leaves belongTo as it was.
	/// Only finding no table at all clears it.
	/// </summary>
	public void checkAndSetBelongTo()
	{
		Table table = getTableInFront();
		
		if (table)
		{
			// try and add to the available table
			if (table.ownedChairs.Count == table.maxNumChairsToOwn)
			{
				// table owned by other chairs
			}
			else	
			{
				belongTo = table;
				table.ownedChairs.Add(this);
			}
		}
		else
		{
			belongTo = null;
		}
	}
	
	public Table getTableInFront()
	{
		return getTableAt(tablePoint.position);
	}
	
	/// <summary>
	/// Returns the first table found at any entrance point, in list order, or null.
	/// </summary>
	public Table getNonInFrontNeighbourTable()
	{
		// check other entrance points
		foreach (EntrancePoint ep in entrancePoints)
		{
			Table neighbourTable = getTableAt(ep.transform.position);
			if (neighbourTable)
			{
				return neighbourTable;
			}
		}
		
		return null;
	}
	
	public Table getFrontThenNeighbourTable()
	{
		Table table = getTableInFront();
		
		if (!table)
		{
			table = getNonInFrontNeighbourTable();
		}
		
		return table;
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
	
	/// <summary>
	/// Compares squared distances, which keeps the same order as true distances without taking
	/// square roots.
	/// </summary>
	private EntrancePoint findClosestAvailableEntrancePointTo(Transform t)
	{
		EntrancePoint closestEP = null;
		float minSqrDist = Mathf.Infinity;
		
		foreach (EntrancePoint ep in availableEntrancePoints)
		{
			float sqrDist = (ep.transform.position - t.position).sqrMagnitude;
			if (sqrDist < minSqrDist)
			{
				closestEP = ep;
				minSqrDist = sqrDist;
			}
		}
		return closestEP;
	}
	
	// Enterable:
	public List<EntrancePoint> getEntrancePoints()
	{
		return entrancePoints;
	}
	
	public List<EntrancePoint> getAvailableEntrancePoints()
	{		
		return availableEntrancePoints;
	}
	
	public Table getTableAt(Vector3 pt)
	{
		// The probe radius is 0.3 of a grid cell. With a GridSize of 2, for example, it reaches
		// 0.6 units around the point.
		Collider[] cols = Physics.OverlapSphere(pt, Store.GridSize*0.3f, checkTableMask);	
		List<Table> tables = new List<Table>();
		foreach (Collider col in cols)
		{
			Table c = col.GetComponent<Table>();
			if (c)
			{
				tables.Add(c);
			}
		}

		// Two or more tables at one point count as ambiguous and give null, the same result as
		// finding none.
		if (tables.Count > 1)
		{
			Debug.LogWarning("Is it even possible to have more than 1 table in the same tile?");
			return null;
		}

		if (tables.Count == 1)
		{
			Table ct = tables[0];
			return ct;
		}
		
		return null;
	}
}
