/*
 * Enemy behaviour-tree actions and conditions built on UnitAgent: hearing and sight components
 * steer where the enemy goes and whom it attacks. A heard noise sets m_moveDes to a random point
 * near it. Sight sets m_attackTar. When a live target drops out of sight, its last position
 * becomes the destination and isLoseSightTarget is raised; CheckLoseSightPos then walks there and
 * runs a random search. Notifications posted on this gameObject re-run the sight check or set the
 * duty flag. When a SlotAttack component exists, a slot is reserved while following and released
 * in StopFollow.
 */
using UnityEngine;
using behaviac;
using SyleRel.Notifications;
using SyleRel.Extensions;
using PRIRORIO.Battle;
using DG.Tweening;

/// <summary>
/// 1.行为树的接口名称中不要带有需要转译的字符，例如空格，标点符号，算术符号，建议只使用大小写字母和下划线
/// 2.返回值尽量使用EBTStatus类型
/// 3.行为树中的条件检查建议使用无副作用的函数，否则容易出错！！！
/// </summary>
public class EnemyAgent : UnitAgent {

    #region 行为相关
    bool isCheckingNoise;
    /// <summary>
    /// Raised when a live target leaves sight or the unit is hit; cleared by CheckLoseSightPos and
    /// InitPlayer.
    /// </summary>
    protected bool isLoseSightTarget { get; set; }

    public void _set_isCheckingNoise(bool value) {
        isCheckingNoise = value;
    }

    public bool _get_isCheckingNoise() {
        return isCheckingNoise;
    }

    /// <summary>
    /// The flag is cleared on the first tick, so IsLoseSightTarget is false at once. The unit walks
    /// to m_moveDes, and once that stops returning running it runs a four-round RandomSearching
    /// around where it stands, which stays running until all rounds finish.
    /// </summary>
    public EBTStatus CheckLoseSightPos() {
        isLoseSightTarget = false;
        if (MoveToDestination() == EBTStatus.BT_RUNNING) {
            return EBTStatus.BT_RUNNING;
        }
        return RandomSearching(4);
    }

    /// <summary>
    /// The noise position last acted on; it starts at the world origin, which also serves as the
    /// distance baseline for the first noise.
    /// </summary>
    Vector3 lastHearPos = Vector3.zero;

    public void CheckOtherNoise() {
        if (m_hearExer != null && m_hearExer.HasNoise) {
            Vector3 hearPos = m_hearExer.NoisyPos;
            // A noise at the same spot as the last handled one is ignored.
            if (hearPos == lastHearPos) {
                return;
            }
            // A noise farther away than the last handled one is ignored: with the unit at the
            // origin and the last noise at (3,0,0), squared distance 9, a noise at (5,0,0) (25) is
            // skipped and one at (2,0,0) (4) is taken.
            if ((lastHearPos - transform.position).sqrMagnitude < (hearPos - transform.position).sqrMagnitude) {
                return;
            }
            lastHearPos = m_hearExer.NoisyPos;
            SetNoisePosAsDestination();
        }
    }

    public bool IsLoseSightTarget() {
        return isLoseSightTarget;
    }

    /// <summary>
    /// m_busyTime is a countdown that re-arms to duration whenever it is at or below zero. With
    /// duration 1 and deltaTime 0.25 it runs for three ticks (0.75, 0.5, 0.25), then reaches 0 and
    /// succeeds, ready to re-arm. LookAround shares the same timer.
    /// </summary>
    public EBTStatus LookDirection(float duration) {
        if (m_busyTime <= 0) {
            m_busyTime = duration;
        }
        m_busyTime -= GameTime.instance.deltaTime;
        if (m_busyTime > 0) {
            transform.LookAt(m_hearExer.NoisyPos);
            return EBTStatus.BT_RUNNING;
        }
        return EBTStatus.BT_SUCCESS;
    }

    public bool IsOnDuty() {
        return m_enemyOnDuty.IsOnDuty;
    }

    public EBTStatus LookAround(float duration) {
        if (m_busyTime <= 0) {
            m_busyTime = duration;
        }
        m_busyTime -= GameTime.instance.deltaTime;
        if (m_busyTime > 0) {
            // Turns 90 degrees per second about Y, so duration 2 gives roughly half a turn.
            transform.localEulerAngles += Vector3.up * 90 * GameTime.instance.deltaTime;
            return EBTStatus.BT_RUNNING;
        }
        return EBTStatus.BT_SUCCESS;
    }

    public bool HasNoiseInEar() {
        return m_hearExer != null && m_hearExer.HasNoise;

    }

    public bool CheckBreakAttack() {
        return false;
    }

    public void SetNoisePosAsDestination() {
        if (m_hearExer != null && m_hearExer.HasNoise) {
            // The destination is scattered around the noise: a random yaw, and a distance of
            // Obtain(0, 1.4f) doubled, so up to about 2.8 units away.
            Quaternion direction = Quaternion.Euler(0, RandomUtils.instance.Obtain(0, 360), 0);

            Vector3 rePos =  m_hearExer.NoisyPos + direction * Vector3.forward * RandomUtils.instance.Obtain(0, 1.4f) * 2;
            m_moveDes = rePos;
        }
    }
    public void SetOnDuty(bool isOn) {
        m_enemyOnDuty.IsOnDuty = isOn;
    }

    /// <summary>
    /// A visible unit that is alive becomes m_attackTar and returns true. A visible but dead one
    /// returns false and leaves the old target alone. With nothing visible, a still-living previous
    /// target leaves its position as m_moveDes and raises the lose-sight flag; the target is
    /// cleared either way.
    /// </summary>
    public bool HasAttackTargetInSight() {
        if (m_sysExer != null && m_sysExer.VisibleUnit != null) {
            Unit unit = m_sysExer.VisibleUnit.Unit;
            if (null != unit) {
                IDestructable ds = unit;
                if (ds.CurHp > 0 && !ds.IsDead) {
                    m_attackTar = m_sysExer.VisibleUnit;
                    return true;
                }
                return false;
            }
        }
        // lose sight of the last target
        if (null != m_attackTar) {
            IDestructable unit = m_attackTar.Unit;
            if (!unit.IsDead) {
                m_moveDes = m_attackTar.transform.position;
                isLoseSightTarget = true;
            }
            m_attackTar = null;
        }
        return false;
    }

    /// <summary>
    /// Move status 1 selects the msp speed in SetMoveStatus. Since StopMove puts m_moveDes at the
    /// unit's own position, the lose-sight branch arrives at once and goes straight to random
    /// searching.
    /// </summary>
    public void BeAttacked() {
        StopMove();
        SetMoveStatus(1);
        isLoseSightTarget = true;
    }

    #endregion

    #region 底层接口

    protected UnitEyeExer m_sysExer;
    protected UnitHearExer m_hearExer;
    protected SlotAttack m_slotAttack;
    protected EnemyOnDuty m_enemyOnDuty;
    protected Vector3 m_slotPos;
    protected bool m_hasSlot;

    protected bool isZDWalk;
    protected float m_busyTime;

    protected override void InitPlayer() {
        isLoseSightTarget = false;
        // Observers are added before base.InitPlayer; both are removed in OnDestroy.
        this.AddObserver(OnSeeTargetChage, "UnitSeeTargetChage", gameObject);
        this.AddObserver(OnSeeTargetStatusChage, "UnitSeeChage", gameObject);
        base.InitPlayer();
        m_sysExer = GetComponent<UnitEyeExer>();
        m_hearExer =GetComponent<UnitHearExer>();
        m_slotAttack = GetComponent<SlotAttack>();
        m_enemyOnDuty = GetComponent<EnemyOnDuty>();
    }

    protected override Vector3 GetFollowPos(GameObject followTar) {
        if (m_slotAttack != null) {
            // The out position is returned whether or not a slot was granted; m_hasSlot keeps the
            // result for CheckAttackPosition and StopFollow.
            m_hasSlot = m_slotAttack.GetSlotPosition(followTar, out m_slotPos);
            return m_slotPos;
        }
        return followTar.transform.position;
    }

    protected override bool CheckAttackPosition() {
        IMovable movable = m_unit as IMovable;
        // While holding a slot, the unit only counts as in position once it has stopped moving,
        // and a non-movable unit never does; the base line-of-sight range check follows.
        if (m_slotAttack != null && m_hasSlot) {
            if (movable == null || movable.IsMoving) {
                return false;
            }
            return base.CheckAttackPosition();
        }
        return base.CheckAttackPosition();
    }

    protected override void StopFollow() {
        if (m_slotAttack != null && m_hasSlot) {
            m_slotAttack.ReleaseSlot();
        }
    }

    protected void OnSeeTargetChage(object sender, object args) {
        HasAttackTargetInSight();
    }

    protected void OnSeeTargetStatusChage(object sender, object args) {
        // The payload is unboxed as bool, so "UnitSeeChage" has to carry a bool.
        SetOnDuty((bool) args);
    }

    protected override void OnDestroy() {
        this.RemoveObserver(OnSeeTargetChage, "UnitSeeTargetChage", gameObject);
        this.RemoveObserver(OnSeeTargetStatusChage, "UnitSeeChage", gameObject);
    }

    #endregion
}
