/*
 * Treats two floats as equal when they differ by at most epsilon.
 */
using UnityEngine;

public static class MathUtils
{
	public static bool Equals(float a, float b, float epsilon)
	{
		// Inclusive bound: a=2, b=2.5, epsilon=0.5 gives true.
		return Mathf.Abs(a - b) <= epsilon;
	}
}
