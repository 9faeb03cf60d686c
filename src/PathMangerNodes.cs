using UnityEngine;

/// <summary>
/// Path manager nodes.
/// </summary>
public class PathMangerNodes
{

}
