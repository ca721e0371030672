/*
 * Listens only for posts whose sender is this GameObject. Each one is turned into a MoveStart,
 * MoveStop or Attack action and handed to BattleManager.Perform. The unit is read from UnitView
 * once, in Awake.
 */
using UnityEngine;
using PRIRORIO.Battle;
using SyleRel.Notifications;

/// <summary>
/// Turns the agent's messages on this object into the battle's actions, performed through
/// BattleManager.
/// </summary>
public class UnitActionTrigger : MonoBehaviour
{
    private Unit m_unit;

    private void Awake()
    {
        m_unit = GetComponent<UnitView>().Unit;
        this.AddObserver(OnMoveStart, MsgDefine.UNIT_ACTION_MOVE_START, gameObject);
        this.AddObserver(OnMoveStop, MsgDefine.UNIT_ACTION_MOVE_STOP, gameObject);
        this.AddObserver(OnAttack, MsgDefine.UNIT_ACTION_ATTACK, gameObject);
    }

    private void OnDestroy()
    {
        // Removal must pass the same handler, name and gameObject sender as in Awake, or the entry
        // stays in the static table.
        this.RemoveObserver(OnMoveStart, MsgDefine.UNIT_ACTION_MOVE_START, gameObject);
        this.RemoveObserver(OnMoveStop, MsgDefine.UNIT_ACTION_MOVE_STOP, gameObject);
        this.RemoveObserver(OnAttack, MsgDefine.UNIT_ACTION_ATTACK, gameObject);
    }

    private void OnMoveStart(object sender, object args)
    {
        // args must be a boxed Vector3, or this unboxing cast throws.
        BattleManager.Instance.Perform(new MoveStartAction(m_unit, (Vector3)args));
    }

    private void OnMoveStop(object sender, object args)
    {
        BattleManager.Instance.Perform(new MoveStopAction(m_unit));
    }

    private void OnAttack(object sender, object args)
    {
        // "as Unit" gives null for any args that are not a Unit, and the action then gets a null
        // target.
        BattleManager.Instance.Perform(new AttackAction(m_unit, args as Unit));
    }
}
