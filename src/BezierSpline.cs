/*
 * Spline of cubic Bezier curves whose control points lie in local space; curves share their end
 * points (0-1-2-3, 3-4-5-6, ...). t runs from 0 to 1 over the whole spline, and points and directions come out in world space.
 */
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
	public Vector3[] points;

	public bool Loop;

	int CurveCount {
		get { return (points.Length - 1) / 3; }
	}

	public Vector3 GetPoint(float t)
	{
		int i = ToCurve(ref t);
		return transform.TransformPoint(GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}

	public Vector3 GetDirection(float t)
	{
		int i = ToCurve(ref t);
		Vector3 velocity = transform.TransformPoint(GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
		return velocity.normalized;
	}

	public float EvaluateLength()
	{
		int steps = CurveCount * 10;
		float length = 0f;
		Vector3 previous = GetPoint(0f);
		for (int s = 1; s <= steps; s++)
		{
			Vector3 point = GetPoint((float)s / steps);
			length += Vector3.Distance(previous, point);
			previous = point;
		}
		return length;
	}

	int ToCurve(ref float t)
	{
		if (t >= 1f)
		{
			t = 1f;
			return points.Length - 4;
		}
		t = Mathf.Clamp01(t) * CurveCount;
		int curve = (int)t;
		t -= curve;
		return curve * 3;
	}

	static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1f - t;
		return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}

	static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float u = 1f - t;
		return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
	}
}
