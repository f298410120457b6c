using UnityEngine;

/// Interpolation functions for the actions.
public static class Mathfx
{
	/// <summary>
	/// Eases in and out: the smooth step t*t*(3-2t) of t clamped to 0..1. Fits Interpolator&lt;Vector3&gt;.
	/// </summary>
	public static Vector3 Hermite(Vector3 start, Vector3 end, float t)
	{
		t = Mathf.Clamp01 (t);
		return Vector3.Lerp (start, end, t * t * (3f - 2f * t));
	}
}
