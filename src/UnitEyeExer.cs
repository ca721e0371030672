/*
 * Gives a unit per-frame sight. Update first casts three forward rays for a Team1 unit. If none is
 * found and the unit is visible and alive, it sweeps a fan of quality + 1 rays across lookDegree,
 * which both searches for Team1 units and builds the shapes drawn for the view cone. A newly seen
 * unit becomes VisibleUnit at once, while a lost one is kept for UNIT_LOST_TIME seconds of game
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIRORIO.Battle;
using SyleRel.Notifications;

public class UnitEyeExer : MonoBehaviour
{
    public const float UNIT_LOST_TIME = 0.5f;

    IEyeable m_unit;
    UnitView _unitView;
    UnitView m_visibleUnit;
    /// <summary>
    /// Set each frame by CheckDirectSee, which nulls it on a miss; the sweep may then replace it.
    /// </summary>
    UnitView sightView;//看见的人

    public UnitView VisibleUnit { get { return m_visibleUnit; } }
    float m_unitLostTimer;
    int m_index;

    private int id;//玩家编号

    private Transform areaRender;
    private float lookDegree = 90f;
    private float LookRange = 2f;

    private bool isHit = false;
    private int quality = 240;

    private float curAngle = 45f;
    private float endAngle = -45f;
    private float deltaAngle = -10f;

    private Sector verSector;
    /// <summary>
    /// True until verSector has been added to secondVersList, so that it is added only once per
    /// showing.
    /// </summary>
    private bool notAddsector = true;
    private List<Sector> secList = new List<Sector>();
    private Vector3 lastHit;
    float startAngle = 45f;
    private int _index = 0;
    private void Awake()
    {
        _unitView = GetComponent<UnitView>();
        m_unit = _unitView.Unit as IEyeable;
        id = _unitView.Unit.Id;
        lookDegree = m_unit.LookDegree;
        LookRange = m_unit.LookRange;
        areaRender = _unitView.hitPoint;
        ResetAngleData();
        // Angle step per ray, negative so the sweep runs from +half the cone to -half. For
        // example, lookDegree 90 and quality 240 give -0.375 degrees over 241 rays.
        deltaAngle = -lookDegree / quality;

        verSector = new Sector(areaRender, lookDegree, LookRange, 0);
        verSector.calculateVerticeByOut = true;
        verSector.vertices = new Vector3[quality + 1];
    }
    /// <summary>
    /// 清除视野内数据
    /// </summary>
    void ResetSectorData()
    {
        // Removes this unit's entry from sectorsDic and verSector from secondVersList, and lets
        // the next finished sweep add verSector again.
        if (DrawHelper.It.sectorsDic.ContainsKey(id))
        {
            DrawHelper.It.TryRemoveSectorList(id);
            DrawHelper.It.secondVersList.Remove(verSector);
            notAddsector = true;
        }
    }

    private void Update()
    {
        var oldVisibleUnit = m_visibleUnit != null;
        // Seeing a Team1 unit straight ahead hides the cone, so the sweep runs only when nothing
        // is seen ahead.
        if (ExerHelper.CheckDirectSee(areaRender, Layers.Team1.ToInt(), LookRange, out sightView))
        {
            ResetSectorData();
        }
        else if (_unitView.IsVisible() && !_unitView.Unit.IsDead)
        {
            ResetAngleData();
            RefreshSectorHit();
        }
        else
        {
            if (DrawHelper.It.sectorsDic.ContainsKey(_unitView.Unit.Id))
            {
                DrawHelper.It.TryRemoveSectorList(_unitView.Unit.Id);
                DrawHelper.It.secondVersList.Remove(verSector);
                notAddsector = true;
            }
        }

        // A null sightView here means that neither check found anyone this frame.
        if (sightView == null)
        {
            if (null != m_visibleUnit)
            {
                // The timer runs in game time and is refilled on every frame the unit is seen, so
                // a unit hidden for less than 0.5 s stays the VisibleUnit.
                m_unitLostTimer -= GameTime.instance.deltaTime;
                if (m_unitLostTimer <= 0)
                {
                    m_visibleUnit = null;
                }

            }
        }
        else
        {
            m_unitLostTimer = UNIT_LOST_TIME;
            if (m_visibleUnit != sightView)
            {
                m_visibleUnit = sightView;
                gameObject.PostNotification("UnitSeeTargetChage", sightView);
            }
        }

        var nowVisibleUnit = m_visibleUnit != null;
        // Only the change from seeing to not seeing posts UnitSeeChage; gaining sight is reported
        // only through UnitSeeTargetChage.
        if (oldVisibleUnit != nowVisibleUnit)
        {
            if (null == m_visibleUnit)
            {
                gameObject.PostNotification("UnitSeeChage", true);
            }
        }
    }

    /// <summary>
    /// 每帧重置角度
    /// </summary>
    private void ResetAngleData()
    {
        // Angles are absolute yaws. With lookDegree 90 and a yaw of 30, the sweep runs from 75
        // down to -15.
        curAngle = lookDegree / 2 + areaRender.eulerAngles.y;
        startAngle = lookDegree / 2 + areaRender.eulerAngles.y;
        endAngle = -lookDegree / 2 + areaRender.eulerAngles.y;
        _index = 0;
    }

    /// <summary>
    /// 射线打到障碍物的点 刷新扇形
    /// </summary>
    private void RefreshSectorHit()
    {
        for (int i = 0; i <= quality; i++)
        {
            RaycastHit hit;
            // Each ray is horizontal and turns only with the eye's yaw.
            Vector3 dir = Quaternion.Euler(0, curAngle, 0) * Vector3.forward;

            if (Physics.Raycast(areaRender.position, dir, out hit, LookRange))
            {
                if (Layers.Team1.ToInt() == hit.transform.gameObject.layer)
                {
                    //看到了人 收缓扇形
                    UnitView SeeUnit = hit.transform.gameObject.GetComponent<UnitView>();
                    // A unit seen during the sweep stops it, clears the drawn shapes and becomes
                    // this frame's sightView.
                    if (SeeUnit != null)
                    {
                        sightView = SeeUnit;
                        ResetSectorData();
                        return;
                    }
                }

                isHit = true;
                // A lastHit equal to the eye position means the previous ray was clear, so this is
                // a clear-to-blocked edge and the clear arc since startAngle becomes a blue
                // Sector. For example, an arc clear from 75 and first blocked at 60 has a width of
                // 15.
                if (lastHit == areaRender.position)
                {
                    Sector sec = new Sector(areaRender, startAngle - curAngle, LookRange);
                    sec.startAngle = startAngle;
                    sec.color = Color.blue;
                    secList.Add(sec);
                }

                lastHit = hit.point;
            }
            else
            {
                isHit = false;
                if (lastHit != areaRender.position)
                {
                    // A blocked-to-clear edge opens a new clear arc at this angle.
                    startAngle = curAngle;
                }

                lastHit = areaRender.position;
            }

            // Blocked rays store their hit point, and clear rays store the eye position.
            verSector.vertices[_index] = lastHit;

            curAngle += deltaAngle;
            _index++;

            // Past the far edge the sweep is done. It closes any open clear arc, registers
            // verSector once, publishes this sweep's arcs under the unit's Id, and resets the
            // index and lastHit for the next sweep.
            if (curAngle < endAngle)
            {
                if (!isHit)
                {
                    Sector sec = new Sector(areaRender, startAngle - curAngle, LookRange);
                    sec.startAngle = startAngle;
                    sec.color = Color.blue;
                    secList.Add(sec);
                }

                if (notAddsector)
                {
                    DrawHelper.It.secondVersList.Add(verSector);
                    notAddsector = false;
                }

                DrawHelper.It.sectorsDic[_unitView.Unit.Id] = secList;
                secList = new List<Sector>();
                _index = 0;
                lastHit = areaRender.position;
            }
        }
    }
    private bool CheckDynamicUnitInSight(Transform source, out UnitView visibleUnit)
    {
        //优化 尽量只检测自己关心的阵营层 
        int allianceLayer = UnitHelper.GetAllianceLayer(m_unit as Unit, m_unit.LookAlliance);
        if (LookAround(source, Quaternion.identity, m_unit.LookRange, allianceLayer, out visibleUnit))
        {
            return true;
        }

        int accuracy = m_unit.LookAccuracy == 0 ? 3 : m_unit.LookAccuracy;
        float LookStep = lookDegree / 2 / accuracy;
        if (m_index < accuracy)
        {
            if (LookAround(source, Quaternion.Euler(0, -1 * LookStep * (m_index + 1), 0), m_unit.LookRange, allianceLayer, out visibleUnit))
            {
                return true;
            }

            if (LookAround(source, Quaternion.Euler(0, LookStep * (m_index + 1), 0), m_unit.LookRange, allianceLayer, out visibleUnit))
            {
                return true;
            }

            m_index++;
            if (m_index >= accuracy)
            {
                m_index = 0;
            }
        }
        visibleUnit = null;
        return false;
    }

    //射线检测到人
    private bool LookAround(Transform source, Quaternion eulerAnger, float lookRange, LayerMask mask, out UnitView visibleUnit)
    {
        RaycastHit hit;

        if (Physics.Raycast(_unitView.hitPoint.position, eulerAnger * source.forward, out hit, lookRange, mask))
        {
            if (hit.transform != null && Layers.Unit.Contains(1 << hit.transform.gameObject.layer))
            {
                var seeUnit = hit.transform.gameObject.GetComponent<UnitView>();
                if (seeUnit != null)
                {
                    visibleUnit = seeUnit;
                    return true;
                }
                else
                {
                    visibleUnit = null;
                    return false;
                }
            }
        }

        visibleUnit = null;
        return false;
    }
}
