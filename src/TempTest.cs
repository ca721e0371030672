using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.AI;

/// <summary>
/// A left click on the scene sends the NavMeshAgent to the raycast point, and a pointer click on
/// this object turns it toward target. Each frame, unless ExerHelper.CheckDirectSee reports true,
/// it sweeps quality+1 rays across a lookDegree fan around hitPoint's yaw. Hit points go into
/// verSector's vertices, and runs of misses become blue Sector pieces. When the sweep passes
/// endAngle, the pieces are published to DrawHelper.It.sectorsDic under id, and verSector is added
/// once to secondVersList. When CheckDirectSee is true, both entries are removed so they can be
/// added again later.
/// </summary>
public class TempTest : MonoBehaviour, IPointerClickHandler
{
    public Transform target;

    NavMeshAgent _agent;
    Transform hitPoint;
    Sector verSector;
    Vector3 lastHit;
    int m_index = 0;
    bool isHit = false;
    float lookDegree = 90;                             //扇形夹角
    float LookRange = 2f;
    int quality = 64;
    float curAngle = 45;
    float endAngle = -45;
    float deltaAngle = -10;
    int id = 2;
    float startAngle = 45;
    bool notAddsector = true;
    List<Sector> secList = new List<Sector>();

    void Start()
    {
        // The bit-10 mask and its complement are only logged.
        int mask = (1 << 10);
        Debug.Log("mask:" + mask);
        mask = ~mask;
        Debug.Log("~mask:" + mask);

        _agent = GetComponent<NavMeshAgent>();
        Transform TransNpc = this.transform.GetChild(0);
        hitPoint = TransNpc.Find("midPointWorld");
        ResetAngleData();
        // With lookDegree 90 and quality 64 the step is -1.40625 degrees, so 65 rays run from
        // yaw+45 toward yaw-45.
        deltaAngle = -lookDegree / quality;

        verSector = new Sector(hitPoint, lookDegree, LookRange, 0);
        verSector.calculateVerticeByOut = true;
        verSector.vertices = new Vector3[quality + 1];
    }

    private void ResetAngleData()
    {
        curAngle = lookDegree / 2 + hitPoint.eulerAngles.y;
        startAngle = lookDegree / 2 + hitPoint.eulerAngles.y;
        endAngle = -lookDegree / 2 + hitPoint.eulerAngles.y;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log(string.Format("<color=yellow>OnPointerClick:{0}</color>", eventData));

        // Moving the target into this object's local space lets Atan2(x, z) give the signed turn
        // from local forward; a target straight to the right gives 90, which is added to the
        // current yaw.
        Vector3 p = Quaternion.Inverse(transform.rotation) * (target.position - transform.position);

        float angle = Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg;

        Debug.Log(string.Format("<color=yellow>angle:{0}</color>", angle));

        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y + angle, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {//场景移动
            Ray rayTmp = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitResult;
            if (Physics.Raycast(rayTmp, out hitResult))
            {
                Vector3 hitPos = hitResult.point;
                _agent.SetDestination(hitPos);
            }
        }

        if (ExerHelper.CheckDirectSee(hitPoint, 10, LookRange))
        {
            if (DrawHelper.It.sectorsDic.ContainsKey(id))
            {
                DrawHelper.It.TryRemoveSectorList(id);
                DrawHelper.It.secondVersList.Remove(verSector);

                notAddsector = true;
            }
            return;
        }
        // The sweep restarts from the current yaw every frame, so the fan follows hitPoint's
        // rotation.
        ResetAngleData();

        for (int i = 0; i <= quality; i++)
        {//每帧更新一下；
            RefreshSectorHit();
        }
    }

    void RefreshSectorHit()
    {
        RaycastHit hit;

        Vector3 dir = Quaternion.Euler(0, curAngle, 0) * Vector3.forward;
        Debug.DrawRay(hitPoint.position, dir * LookRange, Color.red);
        if (Physics.Raycast(hitPoint.position, dir, out hit, LookRange))
        {
            //最终要渲染的扇形 需要curAngle 以及hitPoint
            Debug.DrawLine(hitPoint.position, hit.point, Color.green);//射线出去是绿色；

            isHit = true;
            //记录hit的点；
            if (lastHit == hitPoint.position)
            {
                //这个是上次未击中
                Sector secLastUnhit = new Sector(hitPoint, startAngle - curAngle, LookRange, 0);
                secLastUnhit.startAngle = startAngle;
                secLastUnhit.color = Color.blue;
                secList.Add(secLastUnhit);
            }
            lastHit = hit.point;
        }
        else
        {
            isHit = false;
            // Only the first miss in a run records startAngle, so the run's blue sector begins
            // there.
            if (lastHit != hitPoint.position)
            {
                startAngle = curAngle;
            }
            lastHit = hitPoint.position;
        }

        // A missed ray stores hitPoint's own position, so that vertex collapses to the fan's
        // origin.
        verSector.vertices[m_index] = lastHit;

        curAngle += deltaAngle;
        m_index++;

        //超出部分；
        if (curAngle < endAngle)
        {
            // A run of misses that reaches the fan's edge is closed here, because no later hit
            // will close it.
            if (!isHit)
            {
                Sector secLastUnhit_test = new Sector(hitPoint, startAngle - curAngle, LookRange, 0);
                secLastUnhit_test.startAngle = startAngle;
                secLastUnhit_test.color = Color.blue;
                secList.Add(secLastUnhit_test);
            }

            if (notAddsector)
            {
                DrawHelper.It.secondVersList.Add(verSector);
                notAddsector = false;
            }

            // The finished list replaces the previous one for this id; a fresh list collects the
            // next sweep.
            DrawHelper.It.sectorsDic[id] = secList;
            secList = new List<Sector>();
            m_index = 0;
            lastHit = hitPoint.position;
        }
    }
}
