using System.Linq;

using UnityEngine;

namespace SimpleAI
{
    /// <summary>
    /// Grid with a Solid and Occupied properties for each node
    /// </summary>
    public class SolidityGrid : Grid
    {
        public int[,] m_occupiedList = null;
        private bool[,] m_solidList = null;

        /// <summary>
        /// Both arrays are indexed [column, row], so x is the column and y the row throughout.
        /// </summary>
        public override void Awake(Vector3 origin, int numRows, int numCols, float cellSize, bool show)
        {
            base.Awake(origin, numRows, numCols, cellSize, show);

            // allocate all the objects in the array
            m_solidList = new bool[numCols, numRows];
            m_occupiedList = new int[numCols, numRows];

            // Initialize SolidList and OccupiedList
            for (int i = 0; i < numCols; i++)
            {
                for (int j = 0; j < numRows; j++)
                {
                    m_solidList[i, j] = false;
                    m_occupiedList[i, j] = 0;
                }
            }
        }

        public void SetSolidity(bool[,] solidityList)
        {
            // The array is copied, so later edits to the caller's array do not reach the grid. It
            // must have the same [column, row] shape. Occupancy counts are left as they are.
            m_solidList = (bool[,])solidityList.Clone();
        }

        public void SetSolidity(int cellIndex, bool bSolid)
        {
            // Out-of-range indices are ignored without any change.
            if (!IsInBounds(cellIndex))
            {
                return;
            }

            int x = GetColumn(cellIndex);
            int y = GetRow(cellIndex);

            m_solidList[x, y] = bSolid;

            // Setting a cell solid adds one to its count. Clearing solidity leaves the count
            // alone; ResetCellProperties sets it back to 0.
            if (bSolid)
            {
                // Starting Collisions
                m_occupiedList[x, y]++;
            }
        }

        public void SetSolidity(Vector3 cellPos, bool bSolid)
        {
            int cellIndex = GetCellIndex(cellPos);

            SetSolidity(cellIndex, bSolid);
        }

        /// <summary>
        /// Remove all properties of a cell
        /// </summary>
        public void ResetCellProperties(int cellIndex)
        {
            if (!IsInBounds(cellIndex))
            {
                return;
            }

            int x = GetColumn(cellIndex);
            int y = GetRow(cellIndex);

            m_solidList[x, y] = false;
            m_occupiedList[x, y] = 0;
        }

        /// <summary>
        /// Get the number of agent occupying this cell
        /// </summary>
        public int GetOccupation(int cellIndex)
        {
            if (!IsInBounds(cellIndex))
            {
                // -1 marks an out-of-range index, so it can be told apart from an empty cell's 0.
                return -1;
            }

            int x = GetColumn(cellIndex);
            int y = GetRow(cellIndex);

            return m_occupiedList[x, y];
        }


        public bool IsBlocked(Vector3 pos)
        {
            int cellIndex = GetCellIndex(pos);
            bool inBounds = IsInBounds(cellIndex);
            // Positions off the grid count as blocked, so planners treat the edge as a wall.
            if (!inBounds)
            {
                return true;
            }

            int x_pos = GetColumn(cellIndex);
            int y_pos = GetRow(cellIndex);

            //check the grid for a solid
            return m_solidList[x_pos, y_pos];
        }

        public bool IsBlocked(int index)
        {
            //derive the row and column of the position from its index
            int row = GetRow(index);
            int col = GetColumn(index);

            //if row/col is out of bounds, it's a wall
            if (!IsInBounds(col, row))
            {
                return true;
            }

            return m_solidList[col, row]; //return solidity state. If set, wall
        }

    }
}
