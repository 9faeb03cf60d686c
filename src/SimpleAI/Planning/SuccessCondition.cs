using UnityEngine;

namespace SimpleAI.Planning
{
    /// <summary>
    /// defines a condition that can be "evaluated" to determine
    /// if it has been met. satisfied success conditions can be
    /// used to determine when a plan has been completed
    /// </summary>
    public abstract class SuccessCondition
    {
        /// <summary>
        /// evaluate whether or not this condition has been met
        /// </summary>
        public abstract bool Evaluate(Node currentNode);
    }
}
