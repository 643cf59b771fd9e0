using UnityEngine;

/// <summary>
/// Segment geometry for trajectories; "Y projection" means on the ground plane, ignoring height.
/// </summary>
public static class TrajectoryUtils
{
	/// <summary>
	/// Squared distance from point to the segment a-b; nearest gets the closest point of the
	/// segment.
	/// </summary>
	public static float Point2SegmentSqrDistance(Vector3 point, Vector3 a, Vector3 b, ref Vector3 nearest)
	{
		Vector3 ab = b - a;
		float len2 = ab.sqrMagnitude;
		float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / len2) : 0f;
		nearest = a + ab * t;
		return (point - nearest).sqrMagnitude;
	}

	// Parameters along p1-p2 and q1-q2 of the crossing of their ground projections; false when
	// parallel.
	static bool CrossParameters(Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2, out float t, out float u)
	{
		float rx = p2.x - p1.x, rz = p2.z - p1.z;
		float sx = q2.x - q1.x, sz = q2.z - q1.z;
		float denom = rx * sz - rz * sx;
		t = u = 0f;
		if (Mathf.Abs(denom) < 1e-6f)
			return false;
		float qpx = q1.x - p1.x, qpz = q1.z - p1.z;
		t = (qpx * sz - qpz * sx) / denom;
		u = (qpx * rz - qpz * rx) / denom;
		return true;
	}

	public static bool SegmentIntersectSegmentYProjection(Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2)
	{
		float t, u;
		return CrossParameters(p1, p2, q1, q2, out t, out u) && t >= 0f && t <= 1f && u >= 0f && u <= 1f;
	}

	/// <summary>
	/// Crossing point of the two lines on the ground plane, with the height of the first segment
	/// there; the start of the first segment when they are parallel.
	/// </summary>
	public static Vector3 SegmentsIntersectionPoint(Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2)
	{
		float t, u;
		CrossParameters(p1, p2, q1, q2, out t, out u);
		return p1 + (p2 - p1) * t;
	}
}
