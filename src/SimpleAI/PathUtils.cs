using System;
using UnityEngine;

namespace SimpleAI
{
    public static class PathUtils
    {
        /// <summary>
        /// returns true if the difference between the vertices is less than a tiny amount
        /// </summary>
        public static bool AreVertsTheSame(Vector3 v1, Vector3 v2)
        {
            float magSq = (v2 - v1).sqrMagnitude;
            // A squared length under 0.000001 means the points are less than 0.001 units apart.
            if (magSq < 0.000001f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns radians in [0, 2π) on the XZ plane; y is ignored. For example, forward to +x
        /// gives π/2 and forward to -x gives 3π/2.
        /// </summary>
        public static float CalcClockwiseAngle(Vector3 dir1, Vector3 dir2)
        {
            dir1.y = 0f;
            dir2.y = 0f;
            dir1.Normalize();
            dir2.Normalize();

            // Cross(forward, up) is -x, so sidewaysFactor is positive when dir2 leans toward -x of
            // dir1.
            Vector3 right = Vector3.Cross(dir1, Vector3.up);
            right.Normalize();

            float sidewaysFactor = Vector3.Dot(dir2, right);   // tells us whether the agent will need to rotate left or right


            float angle = 0.0f;
            float dot = Mathf.Clamp(Vector3.Dot(dir1, dir2), -1f, 1f);
            if (sidewaysFactor > 0f)
            {
                angle = (Mathf.PI * 2f) - (Mathf.Acos(dot));
            }
            else
            {
                angle = Mathf.Acos(dot);
            }

            return angle;
        }
    }
}
