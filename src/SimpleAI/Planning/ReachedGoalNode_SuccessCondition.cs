/*
 * A success condition met when the current node == the goal node given to Awake; Awake must be
 * called before Evaluate for the check to mean anything.
 */
using UnityEngine;

namespace SimpleAI.Planning
{
    public class ReachedGoalNode_SuccessCondition : SuccessCondition
    {
        private Node m_goalNode;

        public ReachedGoalNode_SuccessCondition()
            : base()
        {
        }

        public void Awake(Node goalNode)
        {
            m_goalNode = goalNode;
        }

        public override bool Evaluate(Node currentNode)
        {
            if (m_goalNode == currentNode)
            {
                return true;
            }

            return false;
        }
    }
}
