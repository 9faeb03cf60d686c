/*
 * Holds a protected path terrain that subclasses can set, exposed read-only through PathTerrain.
 */
using UnityEngine;

public abstract class PathTerrainComponent : MonoBehaviour {

    public SimpleAI.Navigation.IPathTerrain PathTerrain {
        get { return m_pathTerrain; }
    }

    protected SimpleAI.Navigation.IPathTerrain m_pathTerrain;
}
