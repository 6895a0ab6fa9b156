/*
 * Interpolates two doubles linearly, with t clamped to 0–1 first.
 */
using UnityEngine;

public static class MathUtilities
{
	#region STATIC_METHODS

	public static double LerpDouble(double a, double b, float t)
    {
        return a + Mathf.Clamp01(t) * (b - a);
    }
	#endregion
}
