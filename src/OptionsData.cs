/*
 * A plain settings record holding sound, music and resolution toggles, notification flags and
 * camera angles.
 */
using UnityEngine;

public class OptionsData {

	public bool canSFX;
	public bool canBGM;
	public bool isHighRes;
	
	public bool foodNotification;
	public bool staffNotification;
	
	public float camAngleX;
	public float camAngleY;
	
}
