/*
 * Finds the nearest monster that this unit has a clear line to, within its attack range.
 */
using UnityEngine;
using PRIRORIO.Battle;

public class UnitAttackRangeExer : MonoBehaviour
{
    private ICombatable m_combatable;
    private UnitView _view;

    private void Awake()
    {
        _view = GetComponent<UnitView>();
        m_combatable = _view.Unit as ICombatable;
    }

    public Unit GetEnemyInRange()
    {
        float minSqrMagnitude = float.MaxValue;
        UnitView hitView = null;
        Vector3 dir;
        RaycastHit hit;
        foreach (var v in MonsterView.monsterViews)
        {
            dir = v.hitPoint.position - _view.hitPoint.position;
            // With no layer mask, anything nearer blocks the ray. A monster counts only when the
            // ray's first hit is that monster's transform.
            if (Physics.Raycast(_view.hitPoint.position, dir, out hit, m_combatable.AttackRange))
            {
                if (hit.transform == v.transform)
                {
                    // Comparing squared hit-point distances gives the same order as real
                    // distances, and on a tie the earlier monster is kept.
                    float sqrMagnitude = dir.sqrMagnitude;
                    if (minSqrMagnitude > sqrMagnitude)
                    {
                        minSqrMagnitude = sqrMagnitude;
                        hitView = v;
                    }
                }
            }
        }

        if (hitView == null)
        {
            return null;
        }

        return hitView.Unit;
    }
}
