using UnityEngine;

/// <summary>
/// Holds the prefabs that EnviromentMovingObjSystem picks its pedestrians from.
/// </summary>
public class InstanceGenerator : MonoBehaviour
{
	public GameObject[] p_toBeGenerated;
}
