/*
 * Spreads attackers around this unit on rings of evenly spaced slots, one ring per attack range
 * rounded down. Reserve gives out the free slot nearest the attacker's approach point whose ground
 * is clear and that has a line to this unit, and marks it with the attacker until Release clears
 * it. Slot positions are recomputed from range and index on each query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIRORIO.Battle;

public class UnitSlot : MonoBehaviour
{
    public const float INTERVAL = 1.5f; //每个位置之间的距离
    /// <summary>
    /// The key is the floored attack range, and each list holds the occupying Unit per slot index,
    /// or null when the slot is free.
    /// </summary>
    private Dictionary<int, List<Unit>> slots;

    // Use this for initialization
    void Start()
    {
        slots = new Dictionary<int, List<Unit>>();
    }

    public Vector3 GetSlotPosition(float distance, int index)
    {
        // The ring radius is one less than the range. A distance of 4 gives radius 3, a
        // circumference near 18.85 and count 12, so at 30 degrees per slot, index 2 lies 60
        // degrees from +Z.
        distance -= 1;

        int count = (int)(Mathf.PI * distance * 2 / INTERVAL);
        float angle = 360f / count;

        Vector3 center = transform.position;
        Vector3 offset = new Vector3(0, 0, distance);
        return center + Quaternion.Euler(new Vector3(0, angle * index, 0)) * offset;
    }

    /// <summary>
    /// 占用一个攻击槽位
    /// </summary>
    /// <param name="unitView"></param>
    /// <param name="unitObj"></param>
    /// <returns>返回占用的位置 -1 表示无法找到</returns>
    public int Reserve(UnitView unitView, GameObject unitObj)
    {
        var ca = unitView.Unit as ICombatable;

        int group = GetSlotGroupByDistance(ca.AttackRange);
        if (slots.ContainsKey(group) == false)
        {
            slots[group] = new List<Unit>();

            // The first unit to reserve in a group fixes the list's length from its own range.
            int count = (int)(Mathf.PI * (ca.AttackRange - 1) * 2 / INTERVAL);
            for (int i = 0; i < count; i++)
            {
                slots[group].Add(null);
            }
        }

        var slotList = slots[group];

        Vector3 pos = transform.position;
        // The aim point lies at AttackRange from this unit toward the attacker.
        Vector3 dirToTarget = (unitObj.transform.position - pos).normalized * ca.AttackRange;
        pos += dirToTarget;

        int slot = -1;              //返回的位置
        float minSqrMagnitude = float.MaxValue; //最短距离距离
        for (int i = 0; i < slotList.Count; i++)
        {
            if (slotList[i] != null)
            {
                continue;
            }

            float sqrMagnitude = (GetSlotPosition(ca.AttackRange, i) - pos).sqrMagnitude;
            // Physics checks run only for slots nearer than the best so far, and a failed check
            // skips the slot.
            if (sqrMagnitude < minSqrMagnitude)
            {
                Vector3 slotPosition = GetSlotPosition(ca.AttackRange, i);
                Vector3 checkPos = new Vector3(slotPosition.x, unitView.hitPoint.position.y, slotPosition.z);

                // Ground occupancy ignores the attacker's own transform, so its standing on the
                // slot does not block it.
                if (ExerHelper.CheckPositionTaken(unitView.transform, slotPosition))
                {
                    continue;
                }

                RaycastHit hit;
                // A ray from the slot at eye height toward this unit's hit point must hit
                // nothing, or a Team1 object first, within range.
                if (Physics.Raycast(checkPos, GetComponent<UnitView>().hitPoint.position - checkPos, out hit, ca.AttackRange, ~(int)Layers.Team2))
                {
                    if (hit.transform.gameObject.layer != Layers.Team1.ToInt())
                    {
                        continue;
                    }
                }

                slot = i;
                minSqrMagnitude = sqrMagnitude;
            }
        }

        if (slot != -1)
        {
            slotList[slot] = unitView.Unit;
        }

        return slot;
    }

    public void Release(Unit unit, int slot)
    {
        var ca = unit as ICombatable;
        // The group comes from the unit's range, so pass the same unit and the index that Reserve
        // returned.
        int group = GetSlotGroupByDistance(ca.AttackRange);
        if (slots.ContainsKey(group))
        {
            slots[group][slot] = null;
        }
    }

    private int GetSlotGroupByDistance(float distance)
    {
        // For example, ranges 4.0 and 4.9 both map to group 4.
        return (int)Mathf.Floor(distance);
    }

    private void OnDrawGizmosSelected()
    {
        if (slots == null)
        {
            return;
        }
        foreach (var k in slots.Keys)
        {
            for (int i = 0; i < slots[k].Count; i++)
            {
                // Black marks a free slot and red an occupied one. Blue overrides either when an
                // obstacle sits on the slot or the line to this unit is blocked, tested as in
                // Reserve but from 0.5 above the slot and over the integer group range.
                if (slots[k] == null || slots[k].Count <= i || slots[k][i] == null)
                {
                    Gizmos.color = Color.black;
                }
                else
                {
                    Gizmos.color = Color.red;
                }

                Vector3 slotPosition = GetSlotPosition(k, i);
                if (ExerHelper.CheckPositionTaken(slotPosition, (int)Layers.Obstacle))
                {
                    Gizmos.color = Color.blue;
                }

                Vector3 start = slotPosition + new Vector3(0, 0.5f, 0);
                RaycastHit hit;
                if (Physics.Raycast(start, transform.GetComponent<UnitView>().hitPoint.position - start, out hit, k, ~(int)Layers.Team2))
                {
                    if (hit.transform.gameObject.layer != Layers.Team1.ToInt())
                    {
                        Gizmos.color = Color.blue;
                    }
                }

                Gizmos.DrawWireSphere(slotPosition, 0.5f);
            }
        }
    }
}
