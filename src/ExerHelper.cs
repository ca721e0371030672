/*
 * Line-of-sight and ground-occupancy tests built on Physics.Raycast. Each CheckDirectSee casts
 * three parallel rays, offset along world X by 0, +0.32 and -0.32. It succeeds on the first ray
 * whose nearest hit lies on the wanted layer, so a nearer obstacle blocks only the ray it sits on.
 * Every CheckPositionTaken overload reduces to one downward ray test.
 */
using UnityEngine;
using PRIRORIO.Battle;
using SyleRel.Extensions;

public class ExerHelper
{
    static float[] eyeOffsets = new float[] { 0, 0.32f, -0.32f };

    public static bool CheckDirectSee(UnitView view, Transform target, float distance)
    {
        var dirction = (target.position - view.hitPoint.position).normalized;
        RaycastHit hit;
        var checkHitPoint = view.hitPoint.position;
        var checkX = checkHitPoint.x;
        foreach (var checkXOffset in eyeOffsets)
        {
            checkHitPoint.x = checkX + checkXOffset;
            // The mask is the complement of (1 << own layer) | 4, since shifting binds tighter
            // than OR, so rays pass through the viewer's own layer and through layer 2 (bit value
            // 4).
            if (Physics.Raycast(checkHitPoint, dirction, out hit, distance, ~(1 << view.gameObject.layer | 4)))
            {
                if (hit.transform.gameObject.layer == target.transform.gameObject.layer)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool CheckDirectSee(Transform view, int targetLayer, float distance)
    {
        // This overload looks along the transform's forward axis instead of toward a target.
        var dirction = view.forward;
        RaycastHit hit;
        var checkHitPoint = view.position;
        var checkX = checkHitPoint.x;
        foreach (var checkXOffset in eyeOffsets)
        {
            checkHitPoint.x = checkX + checkXOffset;
            if (Physics.Raycast(checkHitPoint, dirction, out hit, distance, ~(1 << view.gameObject.layer | 4)))
            {
                if (hit.transform.gameObject.layer == targetLayer)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool CheckDirectSee(Transform view, int targetLayer, float distance, out UnitView visibleUnit)
    {
        var dirction = view.forward;
        RaycastHit hit;
        var checkHitPoint = view.position;
        var checkX = checkHitPoint.x;
        foreach (var checkXOffset in eyeOffsets)
        {
            checkHitPoint.x = checkX + checkXOffset;
            if (Physics.Raycast(checkHitPoint, dirction, out hit, distance, ~(1 << view.gameObject.layer | 4)))
            {
                if (hit.transform.gameObject.layer == targetLayer)
                {
                    var seeUnit = hit.transform.gameObject.GetComponent<UnitView>();
                    if (seeUnit != null)
                    {
                        visibleUnit = seeUnit;
                        return true;
                    }
                    else
                    {
                        // A hit on the target layer without a UnitView ends the search here with
                        // false, and the remaining offsets are not tried.
                        visibleUnit = null;
                        return false;
                    }
                }
            }
        }
        visibleUnit = null;
        return false;
    }

    static public bool CheckPositionTaken(Transform trans, Vector3 pos, LayerMask layerMask)
    {
        RaycastHit hit;
        // The ray starts 20 units above the grounded point and runs 25 units down, so it covers
        // from 20 above to 5 below it. The spot counts as taken when the first hit is anything but
        // trans.
        if (Physics.Raycast(pos.Ground() + Vector3.up * 20, Vector3.down, out hit, 25, layerMask))
        {
            if (hit.transform != trans)
            {
                return true;
            }
        }
        return false;
    }

    static public bool CheckPositionTaken(Transform trans, Vector3 pos)
    {
        return CheckPositionTaken(trans, pos, (int)(Layers.Obstacle | Layers.Unit));
    }

    static public bool CheckPositionTaken(Vector3 pos, LayerMask layerMask)
    {
        // With trans null, any hit within the mask counts as taken.
        return CheckPositionTaken(null, pos, layerMask);
    }
}
