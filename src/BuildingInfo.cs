/*
 * Empty marker component that EnviromentSystem searches for to find a placed building.
 */
using UnityEngine;

public class BuildingInfo : MonoBehaviour {
	
}
