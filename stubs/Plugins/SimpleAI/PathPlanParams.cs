// Replaces the navigation library's PathPlanParams (missing from the first commit): the start, goal
// and planner of one path request.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathPlanParams
    {
        public Vector3 StartPos { get; private set; }
        public Vector3 GoalPos { get; private set; }
        public string PlannerID { get; private set; }

        public PathPlanParams(Vector3 startPos, Vector3 goalPos, string plannerID)
        {
            StartPos = startPos;
            GoalPos = goalPos;
            PlannerID = plannerID;
        }
    }
}
