/*
 * Works out where this unit should stand to attack a target. It holds at most one reserved slot in
 * the target's UnitSlot ring and re-reserves the nearest free slot every 30 calls, returning a
 * cached position in between. Changing target first releases the old slot.
 */
using UnityEngine;
using PRIRORIO.Battle;

public class SlotAttack : MonoBehaviour
{
    UnitView m_unitView;
    Unit m_unit;
    int slot = -1;
    GameObject m_tarView;
    UnitSlot m_tarSlot;
    Vector3 m_lastSlotPos;
    private float pathTime; //寻路到槽位的倒计时


    private void Awake()
    {
        m_unitView = GetComponent<UnitView>();
        m_unit = m_unitView.Unit;
    }

    public bool GetSlotPosition(GameObject unitView, out Vector3 pos)
    {
        pos = unitView.transform.position;

        if (m_tarView != unitView)
        {
            ReleaseSlot();
            slot = -1;
            m_tarView = unitView;
            m_tarSlot = unitView.GetComponent<UnitSlot>();
            pathTime = 0;
        }

        var ca = m_unit as ICombatable;
        if (ca == null)
        {
            return false;
        }

        // The countdown is kept in calls to this method, not in seconds.
        pathTime--;
        if (pathTime <= 0)
        {
            if (m_tarSlot != null)
            {
                pathTime = 30;
                if (pathTime == 30)
                {
                    if (slot >= 0)
                    {
                        m_tarSlot.Release(m_unit, slot);
                    }

                    slot = m_tarSlot.Reserve(m_unitView, gameObject);
                }

                if (slot == -1)
                {
                    // With no free slot, aim for the point on the line from target to this unit at
                    // AttackRange - 1 from the target. For example, a target at the origin, this
                    // unit at (10,0,0) and range 4 give (3,0,0).
                    pos = pos + (transform.position - pos).normalized * (ca.AttackRange - 1);
                    m_lastSlotPos = pos;
                    return true;
                }

                if (pathTime % 3 == 0)
                {
                    pos = m_tarSlot.GetSlotPosition(ca.AttackRange, slot);
                    m_lastSlotPos = pos;
                    return true;
                }
                else
                {
                    pos = m_lastSlotPos;
                    return true;
                }
            }
        }
        else
        {
            pos = m_lastSlotPos;
            return true;
        }


        // Reached when the countdown has expired and the target has no UnitSlot, leaving pos at
        // the target's position.
        return false;
    }

    public void ReleaseSlot()
    {
        if (m_tarSlot != null && slot >= 0)
        {
            m_tarSlot.Release(m_unit, slot);
            m_tarView = null;
            m_tarSlot = null;
        }
    }
}
