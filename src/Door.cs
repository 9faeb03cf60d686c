/*
 * Swings doorPivot open and shut with iTween, using tween hashes built once in Awake. Each hash
 * names a completion callback that clears the matching flag. open cancels any pending delayed
 * close. The two flags stop the same tween from being restarted while it runs. Path checking is
 * handed to pathChecker, and its result is forwarded to store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Door : MonoBehaviour 
{
	public Store 				store;
	public StayPoint			enterPoint;
	public StayPoint			leavePoint;
	public PathChecker			pathChecker;
	public GameObject 			doorPivot;
	
	public float				openTime = 0.2f;
	public float				closeTime = 1f;
	public float				openAngle = -90f;
	
	private Hashtable			_openHash;
	private Hashtable			_closeHash;
	
	private bool				_isOpening;
	private bool				_isClosing;
	
	void Awake()
	{
		_openHash 	= iTween.Hash("time", openTime, "z", openAngle, "islocal", true,
			"oncomplete", "onOpenComplete", "oncompletetarget", gameObject);

		_closeHash 	= iTween.Hash("time", closeTime, "z", 0, "islocal", true,
			"oncomplete", "onCloseComplete", "oncompletetarget", gameObject);
		
		pathChecker.onPathsChecked += OnPathsChecked;
	}
	
	/// <summary>
	/// Returns false only when the leave point overlaps more than one collider and one of them has
	/// a FootprintComponent. A single overlapping collider always counts as enterable, even if it
	/// is a footprint.
	/// </summary>
	public bool checkEnterable()
	{
		Collider[] cols = Physics.OverlapSphere(leavePoint.transform.position, 
			Store.GridSize*0.3f);
		if (cols.Length > 1)
		{
			// if there's footprint at leavepoint
			foreach (Collider c in cols)
			{
				FootprintComponent fc = c.GetComponent<FootprintComponent>();
				if (fc)
				{
					return false;
				}
			}
		}

		return true;
	}
	
	private void OnPathsChecked(bool anyPathChecked)
	{
		store.initialFacilityPathCheckCompleted(anyPathChecked);
	}
	
	public void checkIsPathClearTo(List<Enterable> toBeTested)
	{
		// The checked area is one grid cell smaller than the store in each axis.
		pathChecker.init(store.width - Store.GridSize,
			store.height - Store.GridSize);
		pathChecker.checkIsPathClearTo(toBeTested);
	}
	
	public void open()
	{
		// StopCoroutine by name works here because closeAfter starts close by its string name.
		StopCoroutine("close");
		if (!_isOpening)
		{
			_isOpening = true;
			_isClosing = false;
			
			iTween.Stop(doorPivot);
			iTween.RotateTo(doorPivot, _openHash);
		}
	}
	
	public void closeAfter(float delay)
	{
		if (!_isClosing)
		{
			StartCoroutine("close", delay);
		}
	}
	
	/// <summary>
	/// After the delay it skips the tween if a close is already under way.
	/// </summary>
	public IEnumerator close(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (!_isClosing)
		{
			_isClosing = true;
			_isOpening = false;
			
			iTween.Stop(doorPivot);
			iTween.RotateTo(doorPivot, _closeHash);
		}
	}
	
	private void onOpenComplete()
	{
		_isOpening = false;
	}
	
	private void onCloseComplete()
	{
		_isClosing = false;
	}
}
