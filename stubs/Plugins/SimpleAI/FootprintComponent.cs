// Replaces the navigation library's FootprintComponent (missing from the first commit): an
// obstacle that makes the grid cells its collider's bounds overlap solid while it is enabled, and
// marks them again when the bounds move or change size.
using System.Collections.Generic;
using UnityEngine;
using SimpleAI.Navigation;

public class FootprintComponent : MonoBehaviour
{
    // The grid marked; when unset, the scene's PathGridComponent.
    public PathGridComponent m_pathGridComponent;

    private int[] m_obstructedCells = new int[0];
    private PathGrid m_markedGrid;
    private Vector3 m_markedMin;
    private Vector3 m_markedMax;

    public int[] GetObstructedCellPool()
    {
        return m_obstructedCells;
    }

    void Update()
    {
        Bounds bounds = collider.bounds;
        Vector3 min = bounds.center - bounds.size * 0.5f;
        Vector3 max = bounds.center + bounds.size * 0.5f;
        if (m_markedGrid != null && min == m_markedMin && max == m_markedMax)
        {
            return;
        }
        clearCells();

        if (m_pathGridComponent == null)
        {
            m_pathGridComponent = FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
        }
        // no grid in this scene
        if (m_pathGridComponent == null)
        {
            return;
        }
        PathGrid grid = m_pathGridComponent.PathGrid;

        int minCol = Mathf.Max(0, Mathf.FloorToInt((min.x - grid.Origin.x) / grid.CellSize));
        int maxCol = Mathf.Min(grid.NumberOfColumns - 1, Mathf.FloorToInt((max.x - grid.Origin.x) / grid.CellSize));
        int minRow = Mathf.Max(0, Mathf.FloorToInt((min.z - grid.Origin.z) / grid.CellSize));
        int maxRow = Mathf.Min(grid.NumberOfRows - 1, Mathf.FloorToInt((max.z - grid.Origin.z) / grid.CellSize));
        List<int> cells = new List<int>();
        for (int col = minCol; col <= maxCol; col++)
        {
            for (int row = minRow; row <= maxRow; row++)
            {
                int index = grid.GetCellIndex(col, row);
                // adds one to the cell's count
                grid.SetSolidity(index, true);
                cells.Add(index);
            }
        }
        m_obstructedCells = cells.ToArray();
        m_markedGrid = grid;
        m_markedMin = min;
        m_markedMax = max;
    }

    void OnDisable()
    {
        clearCells();
    }

    // A cell another footprint still covers stays solid until its count is back to 0.
    private void clearCells()
    {
        if (m_markedGrid != null)
        {
            foreach (int index in m_obstructedCells)
            {
                if (--m_markedGrid.m_occupiedList[m_markedGrid.GetColumn(index), m_markedGrid.GetRow(index)] <= 0)
                {
                    m_markedGrid.ResetCellProperties(index);
                }
            }
        }
        m_obstructedCells = new int[0];
        m_markedGrid = null;
    }
}
