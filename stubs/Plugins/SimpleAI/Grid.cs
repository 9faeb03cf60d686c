// Replaces the navigation library's SimpleAI.Grid (missing from the first commit), the base of
// SolidityGrid: a rectangle of square cells on the XZ plane, numbered column + row * columns from
// the origin corner.
using UnityEngine;

namespace SimpleAI
{
    public class Grid
    {
        protected Vector3 m_origin;
        protected int m_numberOfRows;
        protected int m_numberOfColumns;
        protected float m_cellSize;

        public Vector3 Origin { get { return m_origin; } }
        public float CellSize { get { return m_cellSize; } }
        public int NumberOfRows { get { return m_numberOfRows; } }
        public int NumberOfColumns { get { return m_numberOfColumns; } }
        public int NumberOfCells { get { return m_numberOfRows * m_numberOfColumns; } }

        /// <summary>
        /// origin is the corner of cell 0; columns run along x, rows along z. show (debug drawing)
        /// is not used: nothing is drawn.
        /// </summary>
        public virtual void Awake(Vector3 origin, int numRows, int numCols, float cellSize, bool show)
        {
            m_origin = origin;
            m_numberOfRows = numRows;
            m_numberOfColumns = numCols;
            m_cellSize = cellSize;
        }

        /// <summary>
        /// Index of the cell holding pos, or -1 when pos is off the grid.
        /// </summary>
        public int GetCellIndex(Vector3 pos)
        {
            int col = Mathf.FloorToInt((pos.x - m_origin.x) / m_cellSize);
            int row = Mathf.FloorToInt((pos.z - m_origin.z) / m_cellSize);
            if (!IsInBounds(col, row))
            {
                return -1;
            }
            return GetCellIndex(col, row);
        }

        public int GetCellIndex(int col, int row)
        {
            return col + row * m_numberOfColumns;
        }

        public int GetRow(int index)
        {
            return index / m_numberOfColumns;
        }

        public int GetColumn(int index)
        {
            return index % m_numberOfColumns;
        }

        public bool IsInBounds(int index)
        {
            return index >= 0 && index < NumberOfCells;
        }

        public bool IsInBounds(int col, int row)
        {
            return col >= 0 && col < m_numberOfColumns && row >= 0 && row < m_numberOfRows;
        }

        /// <summary>
        /// Centre of the cell, at the grid's height.
        /// </summary>
        public Vector3 GetCellCenter(int index)
        {
            return new Vector3(m_origin.x + (GetColumn(index) + 0.5f) * m_cellSize, m_origin.y,
                               m_origin.z + (GetRow(index) + 0.5f) * m_cellSize);
        }
    }
}
