// Replaces the navigation library's grid planner (missing from the first commit): A* over a
// PathGrid's cells, eight neighbours, without cutting the corners of closed cells. Cells closed for
// the planner ID (see PathGrid.IsOpen) block; ReachedGoalNode_SuccessCondition is the goal test.
using System.Collections.Generic;
using SimpleAI.Navigation;

namespace SimpleAI.Planning
{
    public class AStarPlanner
    {
        private const float DiagonalCost = 1.41421356f;

        private PathGrid m_grid;
        private Node[] m_nodes;
        private int m_searchId;
        private ReachedGoalNode_SuccessCondition m_successCondition = new ReachedGoalNode_SuccessCondition();

        public AStarPlanner(PathGrid grid)
        {
            m_grid = grid;
        }

        /// <summary>
        /// The nodes from the start cell to the goal cell, or null when the goal cannot be reached.
        /// The start cell itself may be closed (an agent standing on an obstacle's cell can leave it).
        /// </summary>
        public List<Node> Plan(int startIndex, int goalIndex, string plannerID)
        {
            if (!m_grid.IsInBounds(startIndex) || !m_grid.IsOpen(goalIndex, plannerID))
            {
                return null;
            }
            // (re)made when the grid is new or was rebuilt with another size
            if (m_nodes == null || m_nodes.Length != m_grid.NumberOfCells)
            {
                m_nodes = new Node[m_grid.NumberOfCells];
                for (int i = 0; i < m_nodes.Length; i++)
                {
                    m_nodes[i] = new Node(i);
                }
            }
            m_searchId++;

            Node goal = m_nodes[goalIndex];
            m_successCondition.Awake(goal);
            int goalCol = m_grid.GetColumn(goalIndex);
            int goalRow = m_grid.GetRow(goalIndex);

            PriorityQueue<Node, float> open = new PriorityQueue<Node, float>();
            Node start = Touch(startIndex);
            start.G = 0f;
            start.Parent = null;
            open.Enqueue(start, 0f);

            Node current;
            float f;
            while (open.TryDequeue(out current, out f))
            {
                // a node queued again with a lower cost leaves stale entries behind
                if (current.Closed)
                {
                    continue;
                }
                current.Closed = true;

                if (m_successCondition.Evaluate(current))
                {
                    List<Node> path = new List<Node>();
                    for (Node n = current; n != null; n = n.Parent)
                    {
                        path.Add(n);
                    }
                    path.Reverse();
                    return path;
                }

                int col = m_grid.GetColumn(current.Index);
                int row = m_grid.GetRow(current.Index);
                for (int dc = -1; dc <= 1; dc++)
                {
                    for (int dr = -1; dr <= 1; dr++)
                    {
                        if ((dc == 0 && dr == 0) || !IsOpen(col + dc, row + dr, plannerID))
                        {
                            continue;
                        }
                        bool diagonal = dc != 0 && dr != 0;
                        if (diagonal && (!IsOpen(col + dc, row, plannerID) || !IsOpen(col, row + dr, plannerID)))
                        {
                            continue;
                        }

                        Node next = Touch(m_grid.GetCellIndex(col + dc, row + dr));
                        float g = current.G + (diagonal ? DiagonalCost : 1f);
                        if (next.Closed || g >= next.G)
                        {
                            continue;
                        }
                        next.G = g;
                        next.F = g + Estimate(col + dc, row + dr, goalCol, goalRow);
                        next.Parent = current;
                        open.Enqueue(next, next.F);
                    }
                }
            }
            return null;
        }

        private bool IsOpen(int col, int row, string plannerID)
        {
            return m_grid.IsInBounds(col, row) && m_grid.IsOpen(m_grid.GetCellIndex(col, row), plannerID);
        }

        // The node, reset if this search has not reached it yet.
        private Node Touch(int index)
        {
            Node n = m_nodes[index];
            if (n.SearchId != m_searchId)
            {
                n.SearchId = m_searchId;
                n.Closed = false;
                n.G = float.MaxValue;
                n.Parent = null;
            }
            return n;
        }

        // Octile distance: the cheapest cost on an open grid, so A* finds a shortest path.
        private static float Estimate(int col, int row, int goalCol, int goalRow)
        {
            int dx = System.Math.Abs(col - goalCol);
            int dy = System.Math.Abs(row - goalRow);
            return dx + dy + (DiagonalCost - 2f) * System.Math.Min(dx, dy);
        }
    }
}
