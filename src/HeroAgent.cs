/*
 * Hero behaviour-tree agent: it stops to attack an enemy reported by UnitAttackRangeExer, and it
 * takes orders through notifications. "UnitSetAttackTar" and "UnitSetMoveDes" are subscribed in
 * Start, after base.Start has run InitPlayer, and removed in OnDestroy. A move order clears the
 * current target, and an attack order only accepts enemies.
 */
using PRIRORIO.Battle;
using SyleRel.Notifications;
using UnityEngine;
using SyleRel.Extensions;

public class HeroAgent : UnitAgent {

    #region 行为树相关

    /// <summary>
    /// 玩家是否静止不动，用于控制行为树中的攻击是否能直接触发
    /// </summary>
    /// <returns></returns>
    public bool IsQuiet() {
        // hero is m_unit cast to Hero in InitPlayer and is null when the unit is not a Hero.
        return hero.IsQuiet;
    }

    /// <summary>
    /// 如果碰到敌人，会停下来自动攻击
    /// </summary>
    /// <returns></returns>
    public behaviac.EBTStatus AttackEnemyInRange() {
        // With no range component or no enemy in range, the tree gets success and moves on. With
        // an enemy, it gets success only when Attack reports true, and running otherwise.
        if (m_attackRangeExer != null) {
            Unit enemy = m_attackRangeExer.GetEnemyInRange();
            if (enemy != null) {
                return Attack(enemy) ? behaviac.EBTStatus.BT_SUCCESS : behaviac.EBTStatus.BT_RUNNING;
            }
        }
        return behaviac.EBTStatus.BT_SUCCESS;
    }
    #endregion

    #region 底层接口

    UnitAttackRangeExer m_attackRangeExer;
    Hero hero;


    protected override void InitPlayer() {
        base.InitPlayer();
        m_attackRangeExer = GetComponent<UnitAttackRangeExer>();
        hero = m_unit as Hero;
    }

    protected override void Start() {
        base.Start();
        this.AddObserver(OnUnitSetAttackTar, "UnitSetAttackTar", gameObject);
        this.AddObserver(OnUnitSetMoveDes, "UnitSetMoveDes", gameObject);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        this.RemoveObserver(OnUnitSetAttackTar, "UnitSetAttackTar", gameObject);
        this.RemoveObserver(OnUnitSetMoveDes, "UnitSetMoveDes", gameObject);
    }

    void OnMonsterPerformDeath(object sender, object msg) {
        DeathAction action = msg as DeathAction;
        if (null != m_attackTar && m_attackTar.Unit == action.target) {
            Debug.Log(string.Format("<color=yellow>OnMonsterPerformDeath:{0}</color>", m_attackTar));
            m_attackTar = null;
        }
    }

    void OnUnitSetAttackTar(object sender, object msg) {
        Unit tar = msg as Unit;
        if (tar != null) {
            // Only units that CheckAlliance reports as enemies are taken; the view is replaced
            // only when the target actually changes.
            if (UnitHelper.CheckAlliance(m_unit, tar, Alliance.Enemy)) {
                if (m_attackTar == null || m_attackTar.Unit != tar) {
                    m_attackTar = tar.UnitView;
                }
            }
        }
    }

    void OnUnitSetMoveDes(object sender, object msg) {
        // The payload is unboxed as Vector3. Clearing m_attackTar lets the move order override any
        // attack in progress.
        m_moveDes = (Vector3) msg;
        m_attackTar = null;
    }
    #endregion
}
