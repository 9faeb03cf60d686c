using UnityEngine;

/// <summary>
/// Base of the 3D buttons: a renderer and a collider that FingerManager's raycasts hit. Each
/// button declares its own FingerBegin/FingerEnd handlers.
/// </summary>
public class GUI3D : MonoBehaviour
{
}
