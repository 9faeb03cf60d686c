// Replaces the navigation library's SimplePathSteerable (missing from the first commit): what
// NavigationAgentComponent hands a planned path to; SimpleWalkAgentComponent implements it.
using UnityEngine;

public interface SimplePathSteerable
{
    void SteerAlongPath(Vector3[] path, SimpleAI.Navigation.IPathTerrain pathTerrain);
    void StopSteering();
}
