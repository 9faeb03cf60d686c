// Replaces the navigation library's NavigationAgentComponent (missing from the first commit): a
// PathAgentComponent that moves its GameObject to a position - the target is moved to the nearest
// open cell when its own cell is blocked for the planner, OnMoveRequestDone tells both, and a
// planned path goes to the SimplePathSteerable on the same GameObject.
using UnityEngine;
using SimpleAI.Navigation;

public class NavigationAgentComponent : PathAgentComponent
{
    public delegate void MoveRequestDoneDelegate(Vector3 targetInitialPos, PathPlanParams ppp);
    public event MoveRequestDoneDelegate OnMoveRequestDone;

    /// <summary>
    /// plannerID selects the cells WorldPresetData forces open; replanInterval is not used (no
    /// replanning is done).
    /// </summary>
    public void MoveToPosition(Vector3 targetPos, float replanInterval, string plannerID)
    {
        Vector3 goalPos = PathManager.PathGrid.GetNearestOpenPosition(targetPos, plannerID);
        PathPlanParams ppp = new PathPlanParams(transform.position, goalPos, plannerID);
        RequestPath(ppp);
        if (OnMoveRequestDone != null)
        {
            OnMoveRequestDone(targetPos, ppp);
        }
    }

    protected override void OnPathRequestCompleted(PathRequest request)
    {
        if (request.Solution != null)
        {
            SimplePathSteerable steerable = GetComponent(typeof(SimplePathSteerable)) as SimplePathSteerable;
            if (steerable != null)
            {
                steerable.SteerAlongPath(request.Solution, PathManager.PathGrid);
            }
        }
        base.OnPathRequestCompleted(request);
    }
}
