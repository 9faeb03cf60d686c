/*
 * Holds one building stage: its unlock level, its name and its model path.
 */
using UnityEngine;

public class BuildingData {
	public int unlockLv;
	public string buildingName;
	public string buildingModelPath;
}
