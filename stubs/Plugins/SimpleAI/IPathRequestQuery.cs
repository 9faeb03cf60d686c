// Replaces the navigation library's IPathRequestQuery (missing from the first commit): what the
// OnPathRequestSucceeded/OnPathRequestFailed messages hand to the agent's scripts.
using UnityEngine;

namespace SimpleAI.Navigation
{
    public interface IPathRequestQuery
    {
        /// <summary>
        /// The goal planned for: the requested position, or the nearest open cell's centre when the
        /// requested cell was blocked.
        /// </summary>
        Vector3 GetGoalPos();
    }
}
