using UnityEngine;
using SimpleAI.Steering;


/*
 * This is a simple agent component for use as a placeholder for agent movement
 * along a path.  It's a MonoBehaviour with a "SteerAlongPath" method to set the
 * path to follow.
 * 
 * The actual walking is done in client code, the "steerable" is just enough to
 * hold a path and basically specify that this object wants to walk along it.
 */
public class SimpleWalkAgentComponent : MonoBehaviour, SimplePathSteerable {

    /*
     * Static event - alert others of arriving at the destination.
     */
    public delegate void SimpleWalkAgentDelegate( SimpleWalkAgentComponent swac );
    /// <summary>
    /// This is static, so subscribers hear about every agent's arrival and must compare the
    /// argument to find their own.
    /// </summary>
    public static event SimpleWalkAgentDelegate OnNodeArrived;

    // Public, debug flags and visual properties
    public bool m_debugShowVelocity;
    public float m_arrivalDistance = 0.25f;
    public float m_maxSpeed = 1.0f;
    public float m_lookAheadDistance = 0.5f;
    public Color m_debugPathColor = Color.yellow;
    public Color m_debugGoalColor = Color.red;
    public bool m_debugShowPath = true;

    // Current path being followed, arrived-at-final-Point flag, and current terrain
    private PolylinePathway m_path;
    private bool m_bArrived;
    private SimpleAI.Navigation.IPathTerrain m_pathTerrain;

    // Previous position, just used for velocity debug visual
    private Vector3 _previousPosition;


    //============================
    // MonoBehaviour implementation
    void Awake()
    {
        // Initialize
        m_path = null;
        m_bArrived = false;
        m_pathTerrain = null;
    }


    void Update()
    {
        // This is recorded before any movement, so the gizmo ray shows this frame's displacement,
        // and zero once stopped.
        _previousPosition = transform.position;

        if (m_bArrived) return;     // Don't do more if we're done
        if (m_path == null) return; // No path information specified, so do no work

        // The target is a point m_lookAheadDistance further along the path, so the agent steers
        // ahead of itself rather than at its own projected position.
        float currDist = m_path.MapPointToPathDistance(transform.position);
        float lookAheadDist = currDist + m_lookAheadDistance;

        // Actual terrain data for movement target
        Vector3 moveTarget = m_path.MapPathDistanceToPoint(lookAheadDist);
        // Heights come from the terrain, so a path must always be set together with a non-null
        // terrain, as SteerAlongPath does.
        moveTarget.y = m_pathTerrain.GetTerrainHeight(moveTarget);

        // End point is used to check for arrival
        Vector3 endPoint = m_path.Points[m_path.Points.Length - 1];
        endPoint.y = m_pathTerrain.GetTerrainHeight(endPoint);

        // Use adjusted posision (to reflect elevation) for proper distances
        Vector3 adjustedPosition = transform.position;
        adjustedPosition.y = m_pathTerrain.GetTerrainHeight(adjustedPosition);

        // Deal with arriving
        float distToEnd = Vector3.Distance(adjustedPosition, endPoint);
        if (distToEnd <= m_arrivalDistance)
        {
            // This guard keeps OnArrived to a single call per path.
            if (!m_bArrived)
            {
                OnArrived();
            }
        }
        else
        {
            // Keep moving towards target
            transform.LookAt(moveTarget);
            // The step is capped at the remaining distance so the agent never passes the end
            // point. For example, speed 1 and deltaTime 0.02 move it 0.02 units along its facing.
            transform.Translate(0.0f, 0.0f, Mathf.Min(m_maxSpeed * Time.deltaTime, distToEnd), Space.Self);
        }
    }


    void OnDrawGizmos()
    {
        // Visual - draw path and target
        if (m_debugShowPath && m_path != null)
        {
            Gizmos.color = m_debugPathColor;
            for (int i = 1; i < m_path.PointCount; ++i)
            {
                // The lines are lifted 0.1 so they draw above the ground. The loop starts at 1 so
                // that each pass draws one segment.
                Vector3 start = m_path.Points[i - 1] + Vector3.up * 0.1f;
                Vector3 end = m_path.Points[i] + Vector3.up * 0.1f;
                Gizmos.DrawLine(start, end);
            }

            Gizmos.color = m_debugGoalColor;
            Vector3 center = m_path.Points[m_path.PointCount - 1] + Vector3.up * 0.1f;
            Gizmos.DrawWireSphere(center, m_arrivalDistance);
        }

        // Visual - look at velocity
        if (m_debugShowVelocity)
        {
            Gizmos.DrawRay(transform.position, transform.position - _previousPosition);
        }
    }
    //============================



    //============================
    // Steerable interface implementation
    public void SteerAlongPath( Vector3[] path, SimpleAI.Navigation.IPathTerrain pathTerrain )
    {
        // Init.
        m_pathTerrain = pathTerrain;
        m_bArrived = false;

        // store path
        m_path = new PolylinePathway(path.Length, path);
    }


    /// <summary>
    /// This clears the path without raising any arrival notice.
    /// </summary>
    public void StopSteering()
    {
        // Wipe out old stuff
        m_bArrived = false;
        m_path = null;
    }
    //============================


    // Arrived at target - stop and tell parents
    private void OnArrived()
    {
        m_bArrived = true;
        // Sent first, with no receiver required, so a parent that lacks the handler causes no
        // error.
        SendMessageUpwards("OnSteeringRequestSucceeded", SendMessageOptions.DontRequireReceiver);
        if (OnNodeArrived != null)
        {
            OnNodeArrived(this);
        }
    }

}
