/*
 * Builds an island's floor and wall geometry from the closed border polygon held by the Trajectory
 * component on the same object. Generate passes the border to GenerateIslandMesh, which gets
 * triangle lists from GenerateHeightsOnTopFloor: grid floor quads clipped to the border in the XZ
 * plane, plus vertical walls dropped to y = 0 where a cell straddles the border. These become a
 * non-indexed mesh with planar UVs from the level bounds. The mesh is appended to a shared
 * combiner mesh, and the same vertices feed a new MeshCollider.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TrenchIsland : MonoBehaviour
{
    /// <summary>
    /// Compared with a squared distance in PointNearWithBorder, so vertices closer than 1 unit
    /// (sqrt of 1.0) to the border get no height ripple and stay at the border's height.
    /// </summary>
    const float MinDistanceFromDistortVertexToBorder = 1.0f;

    /// <summary>
    /// Grid steps along Z (rows) and X (columns); both must be positive or the loops in
    /// GenerateHeightsOnTopFloor never advance.
    /// </summary>
    public float IslandHeightMapGridRowSize = 2;
    public float IslandHeightMapGridColSize = 2;
    /// <summary>
    /// Amplitude of the sin(x)*sin(z) ripple added to floor vertices away from the border.
    /// </summary>
    public float MaxHeightDistort = 0.2f;

    /// <summary>
    /// Pushes the point along the normal's horizontal part by height, then maps XZ into 0..1 across
    /// the level bounds. Example: bounds centre x 0, extent 50, point x 25 gives (25 + 50) / 100 =
    /// 0.75.
    /// </summary>
    private Vector2 UnwrapUV(Vector3 point, Vector3 normal, float height, Bounds levelBounds)
    {
        Vector3 result = new Vector3(point.x, 0, point.z);
        result.x += normal.x * height;
        result.z += normal.z * height;
        result.x = (result.x - (levelBounds.center.x - levelBounds.extents.x)) / (levelBounds.extents.x * 2.0f);
        result.z = (result.z - (levelBounds.center.z - levelBounds.extents.z)) / (levelBounds.extents.z * 2.0f);

        return new Vector2(result.x, result.z);
    }

    /// <summary>
    /// Ray-casting test in the XZ plane: counts border edges crossed by a segment from the point to
    /// a random spot beyond the bounding box; an odd count means inside.
    /// </summary>
    private bool PointInsidePolygonProjection(Vector3 point, ref Vector3[] polygonPoints)
    {
        int intersections = 0;
        Vector3 unreachablePoint = Vector3.zero;
        Vector3 boxLeftBottom;
        Vector3 boxRightTop;
        CalculateBoundingBoxProjectionCorners(ref polygonPoints, out boxLeftBottom, out boxRightTop);

        int recism = 0;
        // Pre-increment gives at most 19 attempts; if every attempt grazes a vertex, the last
        // attempt's count is used anyway.
        while (++recism < 20)
        {
            bool hitedEdge = false;
            intersections = 0;
            // Random.Range with ints returns 1..999, so the far point always lies past the box's
            // max X and Z corner.
            unreachablePoint = new Vector3(boxRightTop.x + UnityEngine.Random.Range(1, 1000), 0, boxRightTop.z + UnityEngine.Random.Range(1, 1000));

            for (int i = 0; i < polygonPoints.Length; i++)
            {
                Vector3 reachablePoint = Vector3.zero;
                // A border vertex this close to the test segment would make the crossing count
                // ambiguous, so this direction is discarded and another is drawn.
                if (TrajectoryUtils.Point2SegmentSqrDistance(polygonPoints[i], point, unreachablePoint, ref reachablePoint) < 0.001f)
                {
                    hitedEdge = true;
                    break;
                }

                Vector3 sp1 = point;
                Vector3 sp2 = unreachablePoint;
                Vector3 ep1 = polygonPoints[i];
                // Modulo wraps the last vertex back to the first, treating the border as closed.
                Vector3 ep2 = polygonPoints[(i + 1) % polygonPoints.Length];

                if (TrajectoryUtils.SegmentIntersectSegmentYProjection(sp1, sp2, ep1, ep2))
                    ++intersections;
            }

            if (!hitedEdge)
                break;
        }

        return (intersections % 2 == 1);
    }

    /// <summary>
    /// Requires at least one point; returned corners keep points[0].y and only X and Z are
    /// min/maxed.
    /// </summary>
    private void CalculateBoundingBoxProjectionCorners(ref Vector3[] points, out Vector3 leftBottonCorner, out Vector3 rightTopCorner)
    {
        leftBottonCorner = points[0];
        rightTopCorner = points[0];

        foreach (var point in points)
        {
            if (point.x < leftBottonCorner.x)
                leftBottonCorner.x = point.x;

            if (point.x > rightTopCorner.x)
                rightTopCorner.x = point.x;

            if (point.z < leftBottonCorner.z)
                leftBottonCorner.z = point.z;

            if (point.z > rightTopCorner.z)
                rightTopCorner.z = point.z;
        }
    }

    /// <summary>
    /// Among border edges the segment crosses, keeps the crossing point whose squared distance to
    /// that edge is smallest but above float.Epsilon; returns Vector3.zero when none qualifies.
    /// </summary>
    private Vector3 SegmentIntersectionPolygonBorderPoint(Vector3 sp1, Vector3 sp2, ref Vector3[] borderPoints)
    {
        float minDist = float.PositiveInfinity;
        Vector3 result = Vector3.zero;

        for (int i = 0; i < borderPoints.Length; i++)
        {
            Vector3 ep1 = borderPoints[i];
            Vector3 ep2 = borderPoints[(i + 1) % borderPoints.Length];

            if (TrajectoryUtils.SegmentIntersectSegmentYProjection(sp1, sp2, ep1, ep2))
            {
                Vector3 nearestToControlPointPoint = Vector3.zero;
                Vector3 intersectionPoint = TrajectoryUtils.SegmentsIntersectionPoint(sp1, sp2, ep1, ep2);
                float segmentDist = TrajectoryUtils.Point2SegmentSqrDistance(intersectionPoint, ep1, ep2, ref nearestToControlPointPoint);
                if (minDist > segmentDist && segmentDist > float.Epsilon)
                {
                    minDist = segmentDist;
                    result = intersectionPoint;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Closest point on any closed-border edge, via the point Point2SegmentSqrDistance fills in;
    /// Vector3.zero for an empty array.
    /// </summary>
    private Vector3 NearestBorderPoint(Vector3 point, ref Vector3[] points)
    {
        float minDist = float.PositiveInfinity;
        Vector3 result = Vector3.zero;

        for (int i = 0; i < points.Length; i++)
        {
            Vector3 bestPoint = Vector3.zero;
            Vector3 sp1 = points[i];
            Vector3 sp2 = points[(i + 1) % points.Length];

            float dist = TrajectoryUtils.Point2SegmentSqrDistance(point, sp1, sp2, ref bestPoint);
            if (minDist > dist)
            {
                minDist = dist;
                result = bestPoint;
            }
        }

        return result;
    }

    /// <summary>
    /// Inside points keep their XZ and take the nearest border point's height; outside points are
    /// snapped onto the border. This clamps grid corners that fall outside the island.
    /// </summary>
    private Vector3 NearestPointInsidePolygon(Vector3 point, ref Vector3[] borderPoints)
    {
        Vector3 nearestOnBorderPoint = NearestBorderPoint(point, ref borderPoints);
        if (PointInsidePolygonProjection(point, ref borderPoints))
        {
            point.y = nearestOnBorderPoint.y;
            return point;
        }
        else
        {
            return NearestBorderPoint(point, ref borderPoints);
        }
    }

    private float PointSqrDistanceToBorder(Vector3 point, ref Vector3[] borderPoints)
    {
        Vector3 nearestBorderPoint = NearestBorderPoint(point, ref borderPoints);
        return Vector3.SqrMagnitude(point - nearestBorderPoint);
    }

    private bool PointNearWithBorder(Vector3 point, ref Vector3[] borderPoints)
    {
        return PointSqrDistanceToBorder(point, ref borderPoints) < MinDistanceFromDistortVertexToBorder;
    }

    /// <summary>
    /// Emits p1,p3,p2 and p3,p4,p2, two triangles sharing the p2-p3 diagonal. For floor corners
    /// A,B,C,D the winding makes the face point up.
    /// </summary>
    private void CombineQuadToTriangleArray(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, ref List<Vector3> trianglesArray)
    {
        trianglesArray.Add(p1);
        trianglesArray.Add(p3);
        trianglesArray.Add(p2);

        trianglesArray.Add(p3);
        trianglesArray.Add(p4);
        trianglesArray.Add(p2);
    }

    /// <summary>
    /// Wall quad from top edge p1-p2 down to p1low-p2low, with its winding set to face away from
    /// the island.
    /// </summary>
    private void CombineWallQuad(Vector3 p1, Vector3 p1low, Vector3 p2, Vector3 p2low, ref Vector3[] borderPoints, ref List<Vector3> trianglesArray)
    {
        // Horizontal perpendicular of the edge; its side relative to the island is unknown until
        // sampled.
        Vector3 wallNormal = Vector3.Cross((p1 - p2), Vector3.up).normalized;

        Vector3 sampleP = (p1 + p2) / 2.0f + wallNormal;
        // A sample 1 unit off the edge midpoint lands outside the polygon, so this side faces out
        // and the order is kept; otherwise p1 and p2 swap to flip the face.
        if (!PointInsidePolygonProjection(sampleP, ref borderPoints))
        {
            CombineQuadToTriangleArray(p1, p1low, p2, p2low, ref trianglesArray);
        }
        else
        {
            sampleP = (p1 + p2) / 2.0f - wallNormal;
            CombineQuadToTriangleArray(p2, p2low, p1, p1low, ref trianglesArray);
        }
    }

    /// <summary>
    /// Walks a grid over the border's bounding box at the height of borderPoints[0]. Each cell with
    /// at least one corner inside becomes a floor quad whose corners are clamped onto the island.
    /// Cell edges with both corners outside also get a wall quad down to y = 0. Both outputs are
    /// flat triangle lists, six vertices per quad.
    /// </summary>
    private void GenerateHeightsOnTopFloor(ref Vector3[] borderPoints, out Vector3[] resultFloorPoints, out Vector3[] resultWallPoints)
    {
        resultFloorPoints = null;
        resultWallPoints = null;

        List<Vector3> pointsOnFloor = new List<Vector3>();
        List<Vector3> pointsOnWall = new List<Vector3>();

        Vector3 bboxLeftBottom = Vector3.zero;
        Vector3 bboxRightTop = Vector3.zero;
        CalculateBoundingBoxProjectionCorners(ref borderPoints, out bboxLeftBottom, out bboxRightTop);

        // The last column and row start before the box maximum but extend past it; their outside
        // corners are clamped by NearestPointInsidePolygon.
        for (float i = bboxLeftBottom.x; i < bboxRightTop.x; i += IslandHeightMapGridColSize)
        {
            for (float j = bboxLeftBottom.z; j < bboxRightTop.z; j += IslandHeightMapGridRowSize)
            {
                var pointA = new Vector3(i, borderPoints[0].y, j);
                var pointB = new Vector3(i + IslandHeightMapGridColSize, borderPoints[0].y, j);
                var pointC = new Vector3(i, borderPoints[0].y, j + IslandHeightMapGridRowSize);
                var pointD = new Vector3(i + IslandHeightMapGridColSize, borderPoints[0].y, j + IslandHeightMapGridRowSize);

                bool aVisible = PointInsidePolygonProjection(pointA, ref borderPoints);
                bool bVisible = PointInsidePolygonProjection(pointB, ref borderPoints);
                bool cVisible = PointInsidePolygonProjection(pointC, ref borderPoints);
                bool dVisible = PointInsidePolygonProjection(pointD, ref borderPoints);

                if (aVisible || bVisible || cVisible || dVisible)
                {
                    Vector3 A = NearestPointInsidePolygon(pointA, ref borderPoints);
                    Vector3 B = NearestPointInsidePolygon(pointB, ref borderPoints);
                    Vector3 C = NearestPointInsidePolygon(pointC, ref borderPoints);
                    Vector3 D = NearestPointInsidePolygon(pointD, ref borderPoints);

                    // Ripple example: A at x = z = 1.5708 gives sin*sin = 1, so y rises by
                    // MaxHeightDistort (0.2 by default); it is zeroed within 1 unit of the border.
                    A.y += Mathf.Sin(A.x) * MaxHeightDistort * Mathf.Sin(A.z) * (PointNearWithBorder(A, ref borderPoints) ? 0 : 1);
                    B.y += Mathf.Sin(B.x) * MaxHeightDistort * Mathf.Sin(B.z) * (PointNearWithBorder(B, ref borderPoints) ? 0 : 1);
                    C.y += Mathf.Sin(C.x) * MaxHeightDistort * Mathf.Sin(C.z) * (PointNearWithBorder(C, ref borderPoints) ? 0 : 1);
                    D.y += Mathf.Sin(D.x) * MaxHeightDistort * Mathf.Sin(D.z) * (PointNearWithBorder(D, ref borderPoints) ? 0 : 1);

                    CombineQuadToTriangleArray(A, B, C, D, ref pointsOnFloor);

                    // Walls use the clamped tops, so an edge with both ends outside runs along the
                    // border from its height to y = 0.
                    if (!aVisible || !bVisible || !cVisible || !dVisible)
                    {
                        Vector3 A0 = new Vector3(A.x, 0, A.z);
                        Vector3 B0 = new Vector3(B.x, 0, B.z);
                        Vector3 C0 = new Vector3(C.x, 0, C.z);
                        Vector3 D0 = new Vector3(D.x, 0, D.z);

                        if (!aVisible && !bVisible)
                            CombineWallQuad(A, A0, B, B0, ref borderPoints, ref pointsOnWall);

                        if (!aVisible && !cVisible)
                            CombineWallQuad(A, A0, C, C0, ref borderPoints, ref pointsOnWall);

                        if (!dVisible && !bVisible)
                            CombineWallQuad(D, D0, B, B0, ref borderPoints, ref pointsOnWall);

                        if (!dVisible && !cVisible)
                            CombineWallQuad(D, D0, C, C0, ref borderPoints, ref pointsOnWall);
                    }
                }
            }
        }

        resultFloorPoints = new Vector3[pointsOnFloor.Count];
        resultFloorPoints = pointsOnFloor.ToArray();

        resultWallPoints = new Vector3[pointsOnWall.Count];
        resultWallPoints = pointsOnWall.ToArray();
    }

    /// <summary>
    /// Packs wall then floor triangles into one mesh with per-vertex planar UVs, fixed up normals
    /// and tangents, and sequential indices. Appends it to the combiner's shared mesh and gives
    /// this object a MeshCollider built from the same vertices.
    /// </summary>
    private void GenerateIslandMesh(Vector3[] islandBorderPoints, Bounds levelBounds, GameObject islandsCombiner)
    {
        Mesh combinedTrenchIslandMesh = new Mesh();
        combinedTrenchIslandMesh.Clear();
        combinedTrenchIslandMesh.name = "IslandColliderMesh";

        Vector3[] floorGenerated;
        Vector3[] wallGenerated;

        GenerateHeightsOnTopFloor(ref islandBorderPoints, out floorGenerated, out wallGenerated);

        // floorCount holds the wall vertex count and wallsCount the floor count, matching the
        // order in allVerticles: walls first, floor after.
        int floorCount = wallGenerated.Length;
        int wallsCount = floorGenerated.Length;
        int combinedVerticles = floorCount + wallsCount;

        Vector3[] allVerticles = new Vector3[combinedVerticles];

        float maxHeight = islandBorderPoints[0].y;
        foreach (var point in islandBorderPoints)
        {
            maxHeight = Mathf.Max(maxHeight, point.y);
        }

        wallGenerated.CopyTo(allVerticles, 0);
        floorGenerated.CopyTo(allVerticles, wallGenerated.Length);

        combinedTrenchIslandMesh.vertices = allVerticles;

        Vector2[] uvs = new Vector2[combinedVerticles];

        // Each wall quad is six vertices; from CombineQuadToTriangleArray, slots 2, 4 and 5 are
        // the y = 0 vertices. Only these are offset by the triangle normal times the top height,
        // unfolding the wall onto the ground UV plane.
        for (int i = 0; i < floorCount / 6; i++)
        {
            Vector3 wallNormal = Vector3.Cross(allVerticles[i * 6 + 1] - allVerticles[i * 6], allVerticles[i * 6 + 2] - allVerticles[i * 6]).normalized;
            uvs[i * 6 + 0] = UnwrapUV(allVerticles[i * 6 + 0], Vector3.zero, allVerticles[i * 6].y, levelBounds);
            uvs[i * 6 + 1] = UnwrapUV(allVerticles[i * 6 + 1], Vector3.zero, allVerticles[i * 6].y, levelBounds);
            uvs[i * 6 + 2] = UnwrapUV(allVerticles[i * 6 + 2], wallNormal, allVerticles[i * 6].y, levelBounds);
            uvs[i * 6 + 3] = UnwrapUV(allVerticles[i * 6 + 3], Vector3.zero, allVerticles[i * 6].y, levelBounds);
            uvs[i * 6 + 4] = UnwrapUV(allVerticles[i * 6 + 4], wallNormal, allVerticles[i * 6].y, levelBounds);
            uvs[i * 6 + 5] = UnwrapUV(allVerticles[i * 6 + 5], wallNormal, allVerticles[i * 6].y, levelBounds);
        }
        // Floor vertices get plain top-down UVs.
        for (int i = 0; i < wallsCount; i++)
        {
            uvs[i + floorCount] = UnwrapUV(allVerticles[i + floorCount], Vector3.zero, 0, levelBounds);
        }

        combinedTrenchIslandMesh.uv = uvs;

        Vector3[] normals = new Vector3[combinedTrenchIslandMesh.vertices.Length];
        Vector4[] tangents = new Vector4[combinedTrenchIslandMesh.vertices.Length];
        // Every vertex gets an up normal and +X tangent, walls included.
        for (int i = 0; i < normals.Length; i++)
        {
            normals[i] = new Vector3(0, 1, 0);
            tangents[i] = new Vector4(1, 0, 0, 1);
        }

        combinedTrenchIslandMesh.normals = normals;
        combinedTrenchIslandMesh.tangents = tangents;

        // Vertices are unshared, so triangle i uses indices 3i, 3i+1, 3i+2.
        int[] polygons = new int[combinedTrenchIslandMesh.vertices.Length];
        for (int i = 0; i < polygons.Length; i++)
        {
            polygons[i] = i;
        }

        combinedTrenchIslandMesh.triangles = polygons;
        CombineGeneratedMeshToCombiner(combinedTrenchIslandMesh, islandsCombiner.GetComponent<MeshFilter>().sharedMesh);

        // The collider gets its own mesh with the same vertices and indices rather than the
        // combined render mesh.
        var meshCollider = gameObject.AddComponent<MeshCollider>();
        var colliderMesh = new Mesh();
        colliderMesh.name = "IslandColliderMesh";
        colliderMesh.Clear();
        colliderMesh.vertices = allVerticles;
        colliderMesh.triangles = polygons;
        meshCollider.sharedMesh = colliderMesh;

        // Resetting the transform makes the collider's local vertex coordinates coincide with
        // world coordinates.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Appends mesh after combiner's existing data and rebuilds combiner's indices as 0..n-1, which
    /// assumes both are non-indexed triangle lists.
    /// </summary>
    private void CombineGeneratedMeshToCombiner(Mesh mesh, Mesh combiner)
    {
        int vertCount = mesh.vertices.Length + combiner.vertices.Length;

        Vector3[] tmpVertices = new Vector3[vertCount];
        combiner.vertices.CopyTo(tmpVertices, 0);
        mesh.vertices.CopyTo(tmpVertices, combiner.vertices.Length);
        // Vertices are assigned first because Unity rejects UVs, normals or tangents whose length
        // differs from the vertex count.
        combiner.vertices = tmpVertices;

        Vector2[] tmpUVs = new Vector2[vertCount];
        combiner.uv.CopyTo(tmpUVs, 0);
        // Offset vertCount minus source length puts the new UVs right after the existing ones when
        // counts match the vertices.
        mesh.uv.CopyTo(tmpUVs, vertCount - mesh.uv.Length);
        combiner.uv = tmpUVs;

        Vector3[] tmpNormals = new Vector3[vertCount];
        combiner.normals.CopyTo(tmpNormals, 0);
        mesh.normals.CopyTo(tmpNormals, vertCount - mesh.normals.Length);
        combiner.normals = tmpNormals;

        Vector4[] tmpTangents = new Vector4[vertCount];
        combiner.tangents.CopyTo(tmpTangents, 0);
        mesh.tangents.CopyTo(tmpTangents, vertCount - mesh.tangents.Length);
        combiner.tangents = tmpTangents;

        int[] tmpArr = new int[vertCount];
        for (int i = 0; i < tmpArr.Length; i++)
        {
            tmpArr[i] = i;
        }
        combiner.triangles = tmpArr;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Entry point: the island border is whatever Trajectory.Points holds on this object.
    /// </summary>
    public void Generate(GameObject islandsCombiner, Bounds levelBounds)
    {
        var trajectory = GetComponent<Trajectory>();
        Vector3[] islandBorderPoints = trajectory.Points;

        GenerateIslandMesh(islandBorderPoints, levelBounds, islandsCombiner);
    }

    /// <summary>
    /// Any hit on an island plays the ground hit effect.
    /// </summary>
    public virtual void OnHit(HitDescriptor hitDescr)
    {
        EffectsRoot.SpawnHitEffect("Ground", hitDescr);
    }
}
