// Replaces the navigation library's IPathTerrain (missing from the first commit): the ground the
// agents walk on.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public interface IPathTerrain
    {
        float GetTerrainHeight(Vector3 pos);
    }
}
