// Replaces the navigation library's PathAgentComponent (missing from the first commit): sends one
// path request at a time to a PathManagerComponent and tells its GameObject the result by the
// messages OnPathRequestSucceeded / OnPathRequestFailed (IPathRequestQuery).
using UnityEngine;
using SimpleAI.Navigation;

public class PathAgentComponent : MonoBehaviour
{
    // The manager serving this agent; when unset, the one found in the scene.
    public PathManagerComponent m_pathManager;

    private PathRequest m_activeRequest;

    public PathManagerComponent PathManager
    {
        get
        {
            if (m_pathManager == null)
            {
                m_pathManager = FindObjectOfType(typeof(PathManagerComponent)) as PathManagerComponent;
            }
            return m_pathManager;
        }
    }

    /// <summary>
    /// Queues a request, replacing the one still waiting.
    /// </summary>
    protected void RequestPath(PathPlanParams ppp)
    {
        CancelActiveRequest();
        m_activeRequest = new PathRequest(this, ppp);
        PathManager.AddRequest(m_activeRequest);
    }

    /// <summary>
    /// Withdraws the waiting request; no message follows for it.
    /// </summary>
    public void CancelActiveRequest()
    {
        if (m_activeRequest != null)
        {
            PathManager.RemoveRequest(m_activeRequest);
            m_activeRequest = null;
        }
    }

    // Called by the manager once it has planned a request.
    public void OnPathRequestServed(PathRequest request)
    {
        if (request != m_activeRequest)
        {
            return;
        }
        m_activeRequest = null;
        OnPathRequestCompleted(request);
    }

    protected virtual void OnPathRequestCompleted(PathRequest request)
    {
        SendMessage(request.Solution != null ? "OnPathRequestSucceeded" : "OnPathRequestFailed", request, SendMessageOptions.DontRequireReceiver);
    }
}
