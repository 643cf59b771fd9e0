/*
 * Plain data holder pairing a firepoint with a NavMesh path to it, its lengths and its VP depth
 * values.
 */
using UnityEngine;

public class AIHumanFirepointPath
{
    public AIHumanFirePoint_Base Firepoint;
    public NavMeshPath Path;
    public float Distance;
    public float PathLength;
    public float MinDepthFromVP;
    public float StartDepthFromVP;
    public float EndDepthFromVP;
    public Vector3 PointClosestToVP;
}
