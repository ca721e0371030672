/*
 * Base behaviac Agent that links a Unit to a Unity NavMeshAgent. Update ticks the behaviour tree
 * every frame while it is running, and otherwise only every FRAME_INTERVAL+1 frames; it also
 * reports changes in velocity. The public methods are tree actions and conditions that share
 * m_moveDes, m_moveStart and m_attackTar, and they announce movement with "UnitActionMoveStart"
 * and "UnitActionMoveStop" notifications. Start calls InitPlayer, which subclasses extend, and
 * InitBT loads the tree. Subclasses also override GetFollowPos, CheckAttackPosition, StopFollow
 * and Attack.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using behaviac;
using SyleRel.Notifications;
using SyleRel.Extensions;
using PRIRORIO.Battle;
using UnityEngine.SceneManagement;

/// <summary>
/// 1.行为树的接口名称中不要带有需要转译的字符，例如空格，标点符号，算术符号，建议只使用大小写字母和下划线
/// 2.返回值尽量使用EBTStatus类型
/// 3.行为树中的条件检查建议使用无副作用的函数，否则容易出错！！！
/// </summary>
public class UnitAgent : Agent {

    #region 行为树相关

    /// <summary>
    /// The last tree result; it starts as running so early frames tick.
    /// </summary>
    protected EBTStatus _status = EBTStatus.BT_RUNNING;
    /// <summary>
    /// Idle frames between ticks once the tree is not running; it is also passed to
    /// Guard.frameInterval.
    /// </summary>
    public int FRAME_INTERVAL = 5;

    /// <summary>
    /// A movable unit needs m_attackTar set. "UnitActionMoveStart" is posted only while m_moveStart
    /// is false. m_moveDes is replaced with the agent's accepted destination. Returns running while
    /// moving, success once stopped, and failure for non-movable units.
    /// </summary>
    public EBTStatus FollowTarget() {
        IMovable movable = m_unit as IMovable;
        if (movable != null) {
            Vector3 pos = GetFollowPos(m_attackTar.gameObject);
            m_moveDes = pos;
            if (!m_moveStart) {
                gameObject.PostNotification("UnitActionMoveStart", pos);
                m_moveStart = true;
            }
            m_agent.SetDestination(pos);
            m_moveDes = m_agent.destination;
            if (movable.IsMoving) {
                movable.DesPos = this.m_moveDes;
                return EBTStatus.BT_RUNNING;
            } else {
                return EBTStatus.BT_SUCCESS;
            }
        } else {
            // static mode,
            return EBTStatus.BT_FAILURE;
        }
    }


    public bool ISUsingSkill() {
        return m_unit.IsUsingSkill;
    }

    public EBTStatus MoveToDestination() {
        IMovable movable = m_unit as IMovable;
        if (movable != null) {
            if (!m_moveStart) {
                // Arrival is tested before starting, with squared values: a ground position 0.3
                // away gives 0.09 < 0.1225, which is success without moving.
                if ((transform.position.Ground() - m_moveDes).sqrMagnitude < 0.35f * 0.35f) {
                    return EBTStatus.BT_SUCCESS;
                }
                gameObject.PostNotification("UnitActionMoveStart", m_moveDes);
                m_moveStart = true;
            }
            m_agent.SetDestination(m_moveDes);
            m_moveDes = m_agent.destination;
            // On a partial or invalid path, a NavMesh raycast toward the target ends at the mesh
            // boundary it hits, and that becomes the new destination. If nothing blocks the ray,
            // movement stops and the action reports success.
            if (m_agent.pathStatus != NavMeshPathStatus.PathComplete) {
                NavMeshHit hit;
                if (m_agent.Raycast(m_moveDes, out hit)) {
                    m_agent.SetDestination(hit.position);
                    m_moveDes = hit.position;
                } else {
                    StopMove();
                    return EBTStatus.BT_SUCCESS;
                }
            }
            if (movable.IsMoving) {
                movable.DesPos = this.m_moveDes;
                return EBTStatus.BT_RUNNING;
            } else {
                return EBTStatus.BT_SUCCESS;
            }
        } else {
            // static mode,
            return EBTStatus.BT_SUCCESS;
        }
    }

    /// <summary>
    /// Rounds left in the current search; 0 means no search is running.
    /// </summary>
    int searchTimes = 0;

    /// <summary>
    /// The times argument is used only when no search is running: it sets the count and records the
    /// centre. Each round waits for the unit to stop, picks CommonTool.GetRandomPos(centerPos, 4)
    /// and moves there. On arrival it looks around for one second and counts down; the last round
    /// returns success. A times of zero or less returns failure.
    /// </summary>
    public EBTStatus RandomSearching(int times) {
        if (searchTimes <= 0) {
            searchTimes = times;
            m_moveStart = false;
            centerPos = transform.position;
        }
        if (searchTimes > 0) {
            IMovable movable = m_unit as IMovable;
            if (!movable.IsMoving) {
                m_moveDes = CommonTool.GetRandomPos(centerPos, 4);
                if (MoveToDestination() == EBTStatus.BT_SUCCESS) {
                    StopMove();
                    if (LookAroundBySelf(1) == EBTStatus.BT_SUCCESS) {
                        searchTimes--;
                        m_moveStart = false;
                        if (searchTimes <= 0) {
                            return EBTStatus.BT_SUCCESS;
                        }
                    }
                }
            }
            return EBTStatus.BT_RUNNING;
        } else {
            return EBTStatus.BT_FAILURE;
        }
    }

    /// <summary>
    /// This lets the next move post a fresh start notification and repeat the arrival check.
    /// </summary>
    public void ResetMoveFlag() {
        m_moveStart = false;
    }

    public void SetAtkStatus(int status) {
        this.atkStatus = status;
    }

    public void SetMoveStatus(int status) {
        // Repeated values are skipped so the notification only fires on change. Status 1 uses msp
        // and anything else uses wsp.
        if (status == this.moveStatus) {
            return;
        }
        this.moveStatus = status;
        m_agent.speed = (status == 1 ? m_unit.msp : m_unit.wsp);
        gameObject.PostNotification("UnitMoveStatusChange", moveStatus);
    }

    public EBTStatus StartAttackTarget() {
        // Needs m_attackTar set; the unit stops before attacking.
        StopMove();
        return Attack(m_attackTar.Unit) ? EBTStatus.BT_SUCCESS : EBTStatus.BT_RUNNING;
    }

    public void UpdateDestination() {

        bool update = false;

        // Guard takes precedence over Patrol; only the first enabled aspect writes m_moveDes, and
        // with neither, it stays unchanged.
        Guard guard = m_unit.GetAspect<Guard>();
        if (!update && guard != null && !guard.Disabled) {
            guard.frameInterval = FRAME_INTERVAL;
            guard.UpdateDestination(m_agent, out m_moveDes);
            update = true;
        }

        Patrol patrol = m_unit.GetAspect<Patrol>();
        if (!update && patrol != null && !patrol.Disabled) {
            patrol.UpdateDestination(m_agent, out m_moveDes);
            update = true;
        }
    }

    bool canAttack;

    public bool CanAttack() {
        ICombatable atker = m_unit as ICombatable;
        if (m_attackTar != null) {
            // This condition also turns the unit to face the target.
            transform.LookAt(m_attackTar.transform.position);
        }
        canAttack = atker.AttackCD <= 0;
        return canAttack;
    }

    public EBTStatus HasArriveDestPos() {
        // The tolerance is stoppingDistance + 0.5, which is 0.85 with InitPlayer's values; a
        // ground position 0.8 away counts as arrived.
        float dis = Vector3.Distance(transform.position.Ground(), m_moveDes);
        return dis <= (m_agent.stoppingDistance + 0.5f)? EBTStatus.BT_SUCCESS : EBTStatus.BT_RUNNING;
    }

    public bool HasAttackTarget() {
        if (m_attackTar != null) {
            IDestructable ds = m_attackTar.Unit;
            if (ds != null) {
                // Only CurHp is consulted here, not IsDead.
                return ds.CurHp > 0;
            }
        }
       
        return false;
    }

    public bool IsOnAttackPosition() {
        return CheckAttackPosition();
    }

    public void StopAttackTarget() {
        StopFollow();
    }

    public void StopMove() {
        gameObject.PostNotification("UnitActionMoveStop");
        // The agent is parked on its own position rather than stopped. m_moveStart is left as is.
        m_moveDes = this.transform.position;
        m_agent.SetDestination(m_moveDes);
    }


    #endregion

    #region 底层接口

    protected Unit m_unit;
    protected ICombatable m_unitCombatable;
    protected NavMeshAgent m_agent;
    protected UnitView m_attackTar;
    protected int moveStatus;
    protected int atkStatus;

    protected UnitView _view;
    protected bool m_moveStart;
    protected Vector3 m_moveDes;
    protected Vector3 centerPos = Vector3.zero;

    protected virtual void Start() {
        InitPlayer();
    }

    protected virtual void OnDestroy() { }

    void Update() {
        // Trace with FRAME_INTERVAL 5 and a non-running result: the counter is set to 5 and drops
        // 4, 3, 2, 1, 0 over five frames, and the tree ticks again on the sixth.
        if (m_frameCounter <= 0 || _status == EBTStatus.BT_RUNNING) {
            if (m_frameCounter <= 0) {
                m_frameCounter = FRAME_INTERVAL;
            }
            behaviac.Workspace.Instance.DebugUpdate();
            _status = btexec();
        } else {
            m_frameCounter--;
        }
        // calculate the speed
        realSpeed = (float) System.Math.Round(m_agent.velocity.sqrMagnitude, 1);
        if (lastRealSpeed != realSpeed) {
            lastRealSpeed = realSpeed;
            if (realSpeed <= 0) {
                gameObject.PostNotification("UnitRealMove", 0f);
            } else {
                gameObject.PostNotification("UnitRealMove", realSpeed);
            }
        }
    }

    protected virtual void InitPlayer() {
        // Needs a UnitView on the same object.
        _view = GetComponent<UnitView>();
        m_unit = _view.Unit;
        m_unitCombatable = m_unit as ICombatable;
        m_agent = transform.GetOrAddComponent<NavMeshAgent>();
        // Large angular speed and acceleration make turning and reaching speed effectively
        // immediate.
        m_agent.angularSpeed = 60000;
        m_agent.acceleration = 100;
        // This matches the 0.35 arrival radius used in MoveToDestination.
        m_agent.stoppingDistance = 0.35f;
        m_moveDes = transform.position;
        if (m_unit.mode == ControlModes.Human) {
            // Agents take the shared static priority in turn: 100, 99, down to 1, then 98 downward
            // again.
            m_agent.avoidancePriority = priority;
            m_agent.speed = m_unit.msp;
        } else {
            m_agent.avoidancePriority = priority;
            m_agent.speed = m_unit.wsp;
        }
        priority--;
        if (priority < 1) {
            priority = 98;
        }
        m_unit.UnitAgent = this;
    }

    public bool InitBT(string btName) {
        // The tree becomes current only if it loaded.
        bool loadResult = btload(btName);
        if (loadResult) {
            btsetcurrent(btName);
        }
        return loadResult;
    }

    protected virtual Vector3 GetFollowPos(GameObject followTar) {
        return followTar.transform.position;
    }

    protected virtual bool CheckAttackPosition() {
        // Needs m_attackTar; it checks direct sight from this view to the target's hit point
        // within AttackRange.
        return ExerHelper.CheckDirectSee(_view, m_attackTar.hitPoint, m_unitCombatable.AttackRange);
    }

    protected virtual void StopFollow() { }

    protected virtual bool Attack(Unit tarUnit) {
        IDestructable tarDes = tarUnit;
        // Dead or zero-HP targets, an empty magazine, or a running cooldown all prevent the
        // "UnitActionAtack" notification; non-combatable units never post it.
        if (tarDes.IsDead || tarDes.CurHp <= 0) {
            return false;
        }
        ICombatable atker = m_unit as ICombatable;
        if (atker != null) {
            // if the bullet is empty, stop attack
            if (m_unit.LeftBullet <= 0) {
                return false;
            }
            // if reach the attack frequency, stop attack
            if (atker.AttackCD > 0) {
                return false;
            } else {
                gameObject.PostNotification("UnitActionAtack", tarUnit);
            }
        }
        return false;
    }

    float m_busyTime;

    public EBTStatus LookAroundBySelf(float duration) {
        if (m_busyTime <= 0) {
            m_busyTime = duration;
        }
        m_busyTime -= GameTime.instance.deltaTime;
        if (m_busyTime > 0) {
            transform.localEulerAngles += Vector3.up * 90 * GameTime.instance.deltaTime;
            return EBTStatus.BT_RUNNING;
        }
        return EBTStatus.BT_SUCCESS;
    }

    #endregion

    /// <summary>
    /// Shared by all agents and consumed one step per InitPlayer call.
    /// </summary>
    public static int priority = 100;
    /// <summary>
    /// It starts at 0 so the first Update ticks the tree.
    /// </summary>
    private int m_frameCounter = 0;
    private Vector3 lastPos;
    private float lastRealSpeed;
    private float realSpeed;
}
