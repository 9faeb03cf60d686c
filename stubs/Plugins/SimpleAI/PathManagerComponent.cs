// Replaces the navigation library's PathManagerComponent (missing from the first commit): queues
// the agents' path requests and plans them with A* on the grid, m_maxNumberOfRequestsPerFrame
// requests each frame while enabled, then hands each result back to its agent.
using System.Collections.Generic;
using UnityEngine;
using SimpleAI.Navigation;
using SimpleAI.Planning;

public class PathManagerComponent : MonoBehaviour
{
    // The grid planned on. When unset - the game's managers outlive the scenes - the scene's
    // PathGridComponent is used.
    public PathGridComponent m_pathGridComponent;
    public int m_maxNumberOfRequestsPerFrame = 1;

    private List<PathRequest> m_requests = new List<PathRequest>();
    private AStarPlanner m_planner;
    private PathGrid m_plannerGrid;

    public PathGrid PathGrid
    {
        get
        {
            if (m_pathGridComponent == null)
            {
                m_pathGridComponent = FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
            }
            return m_pathGridComponent.PathGrid;
        }
    }

    public void AddRequest(PathRequest request)
    {
        m_requests.Add(request);
    }

    public void RemoveRequest(PathRequest request)
    {
        m_requests.Remove(request);
    }

    /// <summary>
    /// Drops every queued request; their agents hear nothing of them.
    /// </summary>
    public void RemoveAllRequest()
    {
        m_requests.Clear();
    }

    void Update()
    {
        for (int i = 0; i < m_maxNumberOfRequestsPerFrame && m_requests.Count > 0; i++)
        {
            PathRequest request = m_requests[0];
            m_requests.RemoveAt(0);
            // the agent was destroyed while its request waited
            if (request.Agent == null)
            {
                continue;
            }
            request.Solution = Plan(request.PlanParams);
            request.Agent.OnPathRequestServed(request);
        }
    }

    /// <summary>
    /// The path from the start position through the centres of the cells between to the goal
    /// position, or null when there is none.
    /// </summary>
    private Vector3[] Plan(PathPlanParams ppp)
    {
        PathGrid grid = PathGrid;
        if (m_planner == null || m_plannerGrid != grid)
        {
            m_planner = new AStarPlanner(grid);
            m_plannerGrid = grid;
        }

        List<Node> nodes = m_planner.Plan(grid.GetPathNodeIndex(ppp.StartPos), grid.GetPathNodeIndex(ppp.GoalPos), ppp.PlannerID);
        if (nodes == null)
        {
            return null;
        }
        Vector3[] path = new Vector3[Mathf.Max(nodes.Count, 2)];
        path[0] = ppp.StartPos;
        for (int i = 1; i < nodes.Count - 1; i++)
        {
            path[i] = grid.GetCellCenter(nodes[i].Index);
        }
        path[path.Length - 1] = ppp.GoalPos;
        return path;
    }
}
