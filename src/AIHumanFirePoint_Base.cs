/*
 * Marks a stage position from which an AI human can stand and shoot, and keeps the firepoint paths
 * tied to it. On Start it asks the enclosing StageRoot for the firepoints reachable from here for
 * its side, chosen by Ally. The shooting-available list is filled only when
 * CalculateShootingFirePoint is called. Pose support and pose positions are virtual, returning
 * null and Vector3.zero here for subclasses to replace. HasGoodProtection judges nearby
 * destructible covers, and Process keeps the point resting on ground each time it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using DebugUtils;

public class AIHumanFirePoint_Base : DesignDummy
{
    public enum EPoseMode
    {
        Auto,
        AlwaysEnabled,
        AlwaysDisabled
    }
    public bool Ally = false;
    /// <summary>
    /// Filled on the first read of HasGoodProtection and never rebuilt, so covers added or moved
    /// afterwards are not seen.
    /// </summary>
    List<DestructibleCoverDecoration> _nearCovers ;
    public List<AIHumanFirepointPath> _reachableFirepoints;
    public List<AIHumanFirepointPath> _shootingAvailableFirepoints;
    protected void Start()
    {
        StageRoot stageRoot = Utils.GetComponentInParent<StageRoot>(this.gameObject);
        // Needs a StageRoot ancestor; the result depends on the Ally flag.
        _reachableFirepoints = stageRoot.CalculateReachableFirepoints(transform.position, Ally);
    }

    public List<AIHuman_ShootPoseType> ShootPosesSupported
    {
        get
        {
            return GetShootPosesSupported();
        }
    }

    public virtual List<AIHuman_ShootPoseType> GetShootPosesSupported()
    {
        return null;
    }

    public virtual Vector3 ShootingPosePosition(AIHuman_ShootPoseType pose)
    {
        return Vector3.zero;
    }

    public virtual bool HasGoodProtection
    {
        get
        {
            if (_nearCovers == null)
            {
                _nearCovers = new List<DestructibleCoverDecoration>(transform.root.GetComponentsInChildren<DestructibleCoverDecoration>());
                // Keeps only covers within 1.5 units: a cover 1.2 away stays, one 2.0 away is
                // dropped.
                _nearCovers.RemoveAll(
                    dc => Vector3.Distance(dc.transform.position, transform.position) > 1.5f
                );
            }

            // Having no nearby cover counts as good protection, just as every nearby cover
            // offering it does.
            return (_nearCovers.Count == 0 || _nearCovers.TrueForAll(dc => dc.OffersGoodProtection ));
        }
    }



    public override void Process()
    {
        base.Process();

        SnapToGround();
    }

    void SnapToGround()
    {
        // The ray starts 0.5 above and reaches 1.0 down, so ground from 0.5 above to 0.5 below the
        // point is found.
        Ray fallDown = new Ray(transform.position + new Vector3(0, 0.5f, 0), new Vector3(0, -1, 0));
        RaycastHit[] hits = Physics.RaycastAll(fallDown, 1.0f);
        foreach (RaycastHit hit in hits)
        {
            // Only colliders named "Ground" count; with several such hits the last one in the
            // array decides the position.
            if (hit.collider.gameObject.name == "Ground")
            {
                transform.position = hit.point;
            }
        }
    }

    public void CalculateShootingFirePoint()
    {
        StageRoot stageRoot = Utils.GetComponentInParent<StageRoot>(this.gameObject);
        // Stays null until this is called.
        _shootingAvailableFirepoints = stageRoot.CalculateShootingAvailableFirepoints(transform.position, Ally);
    }

    public List<AIHumanFirepointPath> ReachableFirepoints
    {
        get { return _reachableFirepoints; }
    }

    public List<AIHumanFirepointPath> ShootingAvailableFirepoints
    {
        get { return _shootingAvailableFirepoints; }
    }

}
