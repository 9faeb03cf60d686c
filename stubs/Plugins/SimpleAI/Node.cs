// Replaces the navigation library's SimpleAI.Planning.Node (missing from the first commit): one
// grid cell as the A* planner sees it. Each cell has one Node, so nodes compare by reference.
namespace SimpleAI.Planning
{
    public class Node
    {
        public int Index;
        public Node Parent;
        // cost from the start, and that cost plus the estimate to the goal
        public float G;
        public float F;
        public bool Closed;
        // the search that last touched this node; older values are stale
        public int SearchId;

        public Node(int index)
        {
            Index = index;
        }
    }
}
