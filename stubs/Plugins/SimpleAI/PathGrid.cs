// Replaces the navigation library's planning grid (the type of PathGridComponent.PathGrid, missing
// from the first commit): a SolidityGrid whose cells are the planner's nodes. It is also the flat
// terrain the agents walk on.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathGrid : SolidityGrid, IPathTerrain
    {
        /// <summary>
        /// The planner's node index is the cell index (-1 off the grid).
        /// </summary>
        public int GetPathNodeIndex(Vector3 pos)
        {
            return GetCellIndex(pos);
        }

        public float GetTerrainHeight(Vector3 pos)
        {
            return m_origin.y;
        }

        /// <summary>
        /// A cell is open for a planner when it is not solid, or when WorldPresetData forces it open
        /// for that planner (how staff reach the cell of the table or counter they serve).
        /// </summary>
        public bool IsOpen(int index, string plannerID)
        {
            return IsInBounds(index) && (!IsBlocked(index) || WorldPresetData.IsNodeForcedOpen(plannerID, index));
        }

        /// <summary>
        /// pos itself when its cell is open for the planner (or pos is off the grid); otherwise the
        /// centre of the open cell nearest to pos, searched in growing squares around its cell; pos
        /// itself when no cell is open.
        /// </summary>
        public Vector3 GetNearestOpenPosition(Vector3 pos, string plannerID)
        {
            int index = GetCellIndex(pos);
            if (index < 0 || IsOpen(index, plannerID))
            {
                return pos;
            }

            int col = GetColumn(index);
            int row = GetRow(index);
            for (int r = 1; r < Mathf.Max(m_numberOfRows, m_numberOfColumns); r++)
            {
                int best = -1;
                float bestDistSq = float.MaxValue;
                for (int c = col - r; c <= col + r; c++)
                {
                    for (int w = row - r; w <= row + r; w++)
                    {
                        // only the ring at distance r
                        if (Mathf.Abs(c - col) != r && Mathf.Abs(w - row) != r)
                        {
                            continue;
                        }
                        if (!IsInBounds(c, w) || !IsOpen(GetCellIndex(c, w), plannerID))
                        {
                            continue;
                        }
                        float distSq = (GetCellCenter(GetCellIndex(c, w)) - pos).sqrMagnitude;
                        if (distSq < bestDistSq)
                        {
                            bestDistSq = distSq;
                            best = GetCellIndex(c, w);
                        }
                    }
                }
                if (best >= 0)
                {
                    return GetCellCenter(best);
                }
            }
            return pos;
        }
    }
}
