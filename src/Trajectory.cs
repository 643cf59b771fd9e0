/*
 * Builds a path from the points set on it or, when none are set, from the positions of its child
 * transforms in order, and gives out movers that measure and walk that path by length. Each mover
 * stores the path length up to every point. Queries project a world point onto the nearest segment
 * to turn it into a length, and turn lengths back into a point and tangent. MoveTo ties these
 * together and calls the finish delegate when a step reaches the end.
 */
using UnityEngine;

/// <summary>
/// A path through the level given by points in world space, or by the child transforms in
/// order when no points are set. Movers walk along it by length.
/// </summary>
public class Trajectory : MonoBehaviour
{
	public enum TrajectoryType
	{
		Polyline
	}

	public Vector3[] Points;

	void Awake()
	{
		// Points set on the component win; the children are read only when none are set.
		if (Points != null && Points.Length > 0)
			return;
		Points = new Vector3[transform.childCount];
		for (int i = 0; i < Points.Length; i++)
			Points[i] = transform.GetChild(i).position;
	}

	public ITrajectoryMover GetTrajectoryMovier()
	{
		return GetTrajectoryMovier(TrajectoryType.Polyline);
	}

	public ITrajectoryMover GetTrajectoryMovier(TrajectoryType type)
	{
		// A mover may be asked for before Awake has run, so the points are built here in that
		// case.
		if (Points == null || Points.Length == 0)
			Awake();
		return new PolylineMover(Points);
	}

	/// <summary>
	/// Walks the polyline; reaching its end calls the finish delegate.
	/// </summary>
	class PolylineMover : ITrajectoryMover
	{
		readonly Vector3[] _points;
		readonly float[] _lengths;
		FinishMovingDelegate _finish;

		public PolylineMover(Vector3[] points)
		{
			_points = points;
			// _lengths[i] is the path length from the first point to point i, and _lengths[0]
			// stays 0: points (0,0,0), (3,0,4), (3,0,10) give 0, 5, 11.
			_lengths = new float[points.Length];
			for (int i = 1; i < points.Length; i++)
				_lengths[i] = _lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
		}

		public void SetFinishMovingDelegate(FinishMovingDelegate finishMovingDelegate)
		{
			_finish = finishMovingDelegate;
		}

		public Vector3 Start { get { return _points[0]; } }

		public Vector3 End { get { return _points[_points.Length - 1]; } }

		public float Length { get { return _lengths[_lengths.Length - 1]; } }

		// Index of the segment nearest to point and the nearest point on it.
		int Nearest(Vector3 point, out Vector3 nearest)
		{
			nearest = _points[0];
			int best = 0;
			float bestDist = float.MaxValue;
			// With a single point no segment is tested, so the result is index 0 and the first
			// point.
			for (int i = 0; i + 1 < _points.Length; i++)
			{
				Vector3 p = Vector3.zero;
				float d = TrajectoryUtils.Point2SegmentSqrDistance(point, _points[i], _points[i + 1], ref p);
				if (d < bestDist)
				{
					bestDist = d;
					best = i;
					nearest = p;
				}
			}
			return best;
		}

		public Vector3 GetNearestPoint(Vector3 point)
		{
			Vector3 nearest;
			Nearest(point, out nearest);
			return nearest;
		}

		public float LengthAtPoint(Vector3 point)
		{
			Vector3 nearest;
			int i = Nearest(point, out nearest);
			// Start length of the nearest segment plus the distance along it: nearest point
			// (3,0,7) on the second segment of the example gives 5 + 3 = 8.
			return _lengths[i] + Vector3.Distance(_points[i], nearest);
		}

		public float LengthPointToPoint(Vector3 start, Vector3 end)
		{
			return LengthAtPoint(end) - LengthAtPoint(start);
		}

		public Vector3 PointAtLength(float length, out Vector3 tangent)
		{
			// Clamping pins lengths outside the path to its ends: -3 gives the start, 20 gives the
			// end of a path 11 long.
			length = Mathf.Clamp(length, 0f, Length);
			int i = 0;
			// The walk stops at the last segment, so i + 1 stays a valid index. For length 8,
			// _lengths[1] = 5 < 8 gives i = 1 and the point (3,0,4) + (0,0,1) * 3 = (3,0,7).
			while (i + 2 < _points.Length && _lengths[i + 1] < length)
				i++;
			if (_points.Length < 2)
			{
				tangent = Vector3.forward;
				return _points[0];
			}
			tangent = (_points[i + 1] - _points[i]).normalized;
			return _points[i] + tangent * (length - _lengths[i]);
		}

		public Vector3 MoveTo(Vector3 point, float deltaDist, out Vector3 tangent)
		{
			float length = LengthAtPoint(point) + deltaDist;
			// The delegate runs on every call whose target reaches or passes the end, not only the
			// first.
			if (length >= Length && _finish != null)
				_finish();
			return PointAtLength(length, out tangent);
		}

		public Vector3 Tangent(Vector3 point)
		{
			Vector3 tangent;
			PointAtLength(LengthAtPoint(point), out tangent);
			return tangent;
		}

		// Side of the path seen along its direction: positive up-cross means right.
		float Side(Vector3 point)
		{
			Vector3 nearest = GetNearestPoint(point);
			return Vector3.Cross(Tangent(point), point - nearest).y;
		}

		public bool PointLeftward(Vector3 point)
		{
			return Side(point) < 0f;
		}

		public bool PointRightward(Vector3 point)
		{
			return Side(point) > 0f;
		}

		public bool InstersectSegmentYProjection(Vector3 SegmentStartPoint, Vector3 SegmentEndPoint, ref Vector3 chosenPoint)
		{
			for (int i = 0; i + 1 < _points.Length; i++)
			{
				if (TrajectoryUtils.SegmentIntersectSegmentYProjection(_points[i], _points[i + 1], SegmentStartPoint, SegmentEndPoint))
				{
					// Only the first segment, in path order, whose ground projection crosses the
					// given one counts.
					chosenPoint = TrajectoryUtils.SegmentsIntersectionPoint(_points[i], _points[i + 1], SegmentStartPoint, SegmentEndPoint);
					return true;
				}
			}
			return false;
		}

		public bool Intersect(Plane plane, out Vector3 point)
		{
			for (int i = 0; i + 1 < _points.Length; i++)
			{
				bool a = plane.GetSide(_points[i]);
				if (a == plane.GetSide(_points[i + 1]))
					continue;
				float da = plane.GetDistanceToPoint(_points[i]);
				float db = plane.GetDistanceToPoint(_points[i + 1]);
				// da / (da - db) is where the signed distance passes zero: da = 2, db = -6 gives
				// 0.25 of the way along.
				point = Vector3.Lerp(_points[i], _points[i + 1], da / (da - db));
				return true;
			}
			point = Vector3.zero;
			return false;
		}
	}
}
