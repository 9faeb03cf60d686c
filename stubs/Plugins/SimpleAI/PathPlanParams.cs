// Replaces the navigation library's PathPlanParams (missing from the first commit): the start, goal
// and planner of one path request.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public class PathPlanParams
    {
        public Vector3 StartPos { get; private set; }
        public Vector3 GoalPos { get; private set; }
        // Kept as the caller gives it; no replanning is done (every caller passes float.MaxValue).
        public float ReplanInterval { get; private set; }
        public string PlannerID { get; private set; }

        public PathPlanParams(Vector3 startPos, Vector3 goalPos, float replanInterval, string plannerID)
        {
            StartPos = startPos;
            GoalPos = goalPos;
            ReplanInterval = replanInterval;
            PlannerID = plannerID;
        }
    }
}
