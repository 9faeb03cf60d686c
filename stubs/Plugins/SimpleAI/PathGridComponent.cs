// Replaces the navigation library's PathGridComponent (missing from the first commit): builds the
// PathGrid in Awake from its transform (the corner of cell 0) and the fields below; the grid is also
// its PathTerrain.
using UnityEngine;
using SimpleAI.Navigation;

public class PathGridComponent : PathTerrainComponent
{
    public int m_numberOfRows = 10;
    public int m_numberOfColumns = 10;
    public float m_cellSize = 1.0f;

    private PathGrid m_grid;

    public PathGrid PathGrid
    {
        get { return m_grid; }
    }

    void Awake()
    {
        m_grid = new PathGrid();
        m_grid.Awake(transform.position, m_numberOfRows, m_numberOfColumns, m_cellSize, false);
        m_pathTerrain = m_grid;
    }
}
