// Replaces the navigation library's SimpleAI.Steering.PolylinePathway (missing from the first
// commit): a path of straight segments, with the maths SimpleWalkAgentComponent steers by.
using UnityEngine;

namespace SimpleAI.Steering
{
    public class PolylinePathway
    {
        public int PointCount;
        public Vector3[] Points;

        // distance along the path at each point
        private float[] m_distances;

        public PolylinePathway(int pointCount, Vector3[] points)
        {
            PointCount = pointCount;
            Points = new Vector3[pointCount];
            m_distances = new float[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                Points[i] = points[i];
                if (i > 0)
                {
                    m_distances[i] = m_distances[i - 1] + Vector3.Distance(Points[i - 1], Points[i]);
                }
            }
        }

        /// <summary>
        /// Distance along the path of the path's point nearest to point.
        /// </summary>
        public float MapPointToPathDistance(Vector3 point)
        {
            float result = 0f;
            float bestDistSq = float.MaxValue;
            for (int i = 1; i < PointCount; i++)
            {
                Vector3 segment = Points[i] - Points[i - 1];
                float length = m_distances[i] - m_distances[i - 1];
                float t = 0f;
                if (length > 0f)
                {
                    t = Mathf.Clamp01(Vector3.Dot(point - Points[i - 1], segment) / (length * length));
                }
                float distSq = (point - (Points[i - 1] + segment * t)).sqrMagnitude;
                if (distSq < bestDistSq)
                {
                    bestDistSq = distSq;
                    result = m_distances[i - 1] + length * t;
                }
            }
            return result;
        }

        /// <summary>
        /// The point at that distance along the path, held at the ends.
        /// </summary>
        public Vector3 MapPathDistanceToPoint(float pathDistance)
        {
            for (int i = 1; i < PointCount; i++)
            {
                if (pathDistance <= m_distances[i])
                {
                    float length = m_distances[i] - m_distances[i - 1];
                    return Vector3.Lerp(Points[i - 1], Points[i], length > 0f ? (pathDistance - m_distances[i - 1]) / length : 1f);
                }
            }
            return Points[PointCount - 1];
        }
    }
}
