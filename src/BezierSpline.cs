using UnityEngine;

/// A cubic Bezier curve of 4 control points, given in this object's local space.
public class BezierSpline : MonoBehaviour
{
	private Vector3[] mPoints = new Vector3[4];

	/// <summary>
	/// Puts the points on a straight line along x, one unit apart.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < mPoints.Length; i++)
			mPoints[i] = new Vector3 (i, 0, 0);
	}

	public void SetControlPoint(int index, Vector3 point)
	{
		mPoints[index] = point;
	}

	/// <summary>
	/// The world position at t (clamped to 0..1) along the curve.
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		t = Mathf.Clamp01 (t);
		float u = 1f - t;
		Vector3 p = u * u * u * mPoints[0] + 3f * u * u * t * mPoints[1] + 3f * u * t * t * mPoints[2] + t * t * t * mPoints[3];
		return transform.TransformPoint (p);
	}
}
