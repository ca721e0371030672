/*
 * Drives a fixed sentry unit's head. After Init, a looping tween sweeps the head from side to
 * side. A "UnitSeeTargetChage" notification locks the head onto the seen view, pauses the sweep,
 * and then either raises an alert or calls patrols. Update keeps the head aimed at the locked
 * target. Once the head turns far past the sweep arc, Update drops the target and restarts the
 * sweep three seconds later. Init replaces the base setup and adds only the death observer; Start
 * adds the sight and click observers.
 */
using DG.Tweening;
using PRIRORIO.Battle;
using SyleRel.Extensions;
using SyleRel.Notifications;
using UnityEngine;
public class MachineView : UnitView
{
    Tweener tweener;
    Transform headTrans;
    Transform target;
    Vector3 halfAngleVec;
    IEyeable eyeAble;
    int halfAngle;
    /// <summary>
    /// A paused tween is resumed as it is. Otherwise a new one starts on the side the head faces,
    /// treating a yaw above 180 as the negative side. It swings linearly to the other edge, each
    /// leg takes LookAccuracy seconds, and it yoyoes forever.
    /// </summary>
    void RotateCamera()
    {
        if (tweener != null)
        {
            tweener.Play();
        }
        else
        {
            if (headTrans.localEulerAngles.y > 180)
            {
                headTrans.localEulerAngles = -halfAngleVec;
                tweener = headTrans.DOLocalRotate(halfAngleVec, eyeAble.LookAccuracy);
            }
            else
            {
                headTrans.localEulerAngles = halfAngleVec;
                tweener = headTrans.DOLocalRotate(-halfAngleVec, eyeAble.LookAccuracy);
            }
            tweener.SetEase(Ease.Linear);
            tweener.SetLoops(-1, LoopType.Yoyo);
        }
    }
    protected override void Start()
    {
        this.AddObserver(OnSeeTargetChage, "UnitSeeTargetChage", gameObject);
        this.AddObserver(OnUnitClick, "OnUnitClick");
    }
    public override void Init(Unit unit)
    {
        _unit = unit;
        this.bottomPointWorld = transform.FindChildByName("areaRender");
        this.hitPoint = transform.FindChildByName("realEye");
        this.unitSelectedEft = transform.Find("unitSelected");
        gameObject.AddComponent<UnitClicker>();
        headTrans = transform.GetChild(0);
        eyeAble = Unit as IEyeable;
        // Integer division: a LookDegree of 90 gives a sweep from -45 to +45 degrees.
        halfAngle = eyeAble.LookDegree / 2;
        halfAngleVec = new Vector3(0, halfAngle, 0);
        if (unit is IEyeable)
            transform.GetOrAddComponent<UnitEyeExer>();

        RotateCamera();

        audioSource = transform.GetOrAddComponent<AudioSource>();
        audioSource.spatialBlend = 1;
        audioSource.pitch = 1.2f;
        this.AddObserver(OnPerformDeath, ActionHelper.PerformNotification<DeathAction>());

        
    }
    protected void OnSeeTargetChage(object sender, object args)
    {
        // Only the first sighting counts; later ones are ignored until Update releases the target.
        if (null != target) return;
        UnitView view = args as UnitView;
        target = view.transform;
        if (tweener != null)
        {
            tweener.Pause();
        }
        headTrans.LookAt(target);
        Soldier mUnit = Unit as Soldier;
        BattleGroundView.soundMgr.Play3DSoundOneShot("Sounds/s_camera_locked", audioSource);
        // When the unit has named alertors, the alert goes to them by notification; otherwise
        // patrols are sent to the target's position.
        if (mUnit.alertorNames != null && mUnit.alertorNames.Count > 0)
        {
            gameObject.PostNotification("OnAlerting", mUnit.alertorNames);
        }
        else
        {
            BattleManager.Instance.CallMachinePatrols(target.position);
        }
    }
    void Update()
    {
        if (null != target)
        {
            headTrans.LookAt(target);
        }

        // Local yaw runs from 0 to 360, so the band between halfAngle+30 and 360-halfAngle-30 is
        // behind the head. With halfAngle 45, a yaw of 80 releases the target and schedules the
        // sweep.
        if (headTrans.localEulerAngles.y > halfAngle + 30)
        {
            if (headTrans.localEulerAngles.y < 360 - halfAngle - 30 && null != target)
            {
                Invoke("RotateCamera", 3f);
                target = null;
            }
        }

    }
    /// <summary>
    /// Left empty, so pausing does not toggle this view's components the way the base does.
    /// </summary>
    public override void OnPause(bool isPause)
    {
    }
    protected override void OnPerformDeath(object sender, object msg)
    {
        DeathAction action = msg as DeathAction;
        if (action.target != Unit) return;
        base.OnPerformDeath(sender, msg);
        TaskData taskData = new TaskData(1, Unit.name, 1);       
        ForLuaHelper.SendMsgToLua("UpdateTaskData", taskData);
    }
    void RemoveSector()
    {
        if (DrawHelper.It.sectorsDic.ContainsKey(Unit.Id))
        {
            DrawHelper.It.TryRemoveSectorList(Unit.Id);
        }

        if (sector == null) return;
        DrawHelper.It.RemoveSector(sector);
        sector = null;
    }
    protected override void OnDestroy()
    {
        this.RemoveObserver(OnSeeTargetChage, "UnitSeeTargetChage");
        base.OnDestroy();
    }
}
