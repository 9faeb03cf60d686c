/*
 * Deserialized record that pairs a grow place name with its ordered building stages.
 */
using UnityEngine;

public class EnviromentBuildingData {
	public string growPlace;
	public BuildingData[] buildingData;
}
