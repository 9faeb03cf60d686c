/*
 * A serializable holder for the time the next automatic save is due.
 */
using System;

[Serializable]
public class AutoSaveData
{
	
	public DateTime NextAutoSaveTime;
	
}
