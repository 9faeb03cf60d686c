// Replaces the navigation library's path request (missing from the first commit): one request
// queued on a PathManagerComponent, holding the planned path once served.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathRequest : IPathRequestQuery
    {
        public PathAgentComponent Agent { get; private set; }
        public PathPlanParams PlanParams { get; private set; }
        // Points from the start to the goal; null until served, and when no path was found.
        public Vector3[] Solution { get; set; }

        public PathRequest(PathAgentComponent agent, PathPlanParams planParams)
        {
            Agent = agent;
            PlanParams = planParams;
        }

        public Vector3 GetGoalPos()
        {
            return PlanParams.GoalPos;
        }
    }
}
