/*
 * Sets up enemy units. Start adds slot attack, duty and behaviour-tree agent components before
 * marking the view prepared. A static list tracks each view from Init until death or destruction.
 * On death the view frees its attack slot, leaves machine patrols, reports to Lua, and sinks into
 * the ground before its delayed destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIRORIO.Battle;
using SyleRel.Notifications;
using SyleRel.Extensions;

public class MonsterView : UnitView
{
    private EnemyAgent _enemyAgent;
    public static List<MonsterView> monsterViews = new List<MonsterView>();
    float sinkSpeed = 0.3f;
    float sinkDelay = 3f;
    bool sink;
    UnitHearExer m_hearExer;

    protected override void Start()
    {
        transform.GetOrAddComponent<SlotAttack>();
        transform.GetOrAddComponent<EnemyOnDuty>();
        _enemyAgent = transform.GetOrAddComponent<EnemyAgent>();
        _enemyAgent.InitBT("EnemyNewBT");
        // Fetched before base.Start sets isPrepared, so SetNoisePosDirectly can rely on it once
        // the view is prepared.
        m_hearExer = GetComponent<UnitHearExer>();
        base.Start();

    }
     
    public override void Init(Unit unit)
    {
        // The static list holds only live monsters; the death handler or OnDestroy removes the entry.
        monsterViews.Add(this);
        base.Init(unit);
    }

    public IEnumerator SetNoisePosDirectly(Vector3 pos)
    {
        // Calls made before Start has run retry every half second.
        if(!isPrepared) {
            yield return new WaitForSeconds(0.5f);
            // The retry runs as its own coroutine and this one ends.
            StartCoroutine(SetNoisePosDirectly(pos));
            yield break;
        }
        m_hearExer.SetNoisePos(pos);
    }
    protected override void OnPerformDeath(object sender, object msg)
    {


        DeathAction action = msg as DeathAction;
        if(action.target != Unit) return;
        monsterViews.Remove(this);
        base.OnPerformDeath(sender, msg);
        Destroy(gameObject, dieAnimTime);
        if (LifeBarView != null)
        {
            Destroy(LifeBarView.gameObject, dieAnimTime);
        }
        TaskData taskData = new TaskData(1, Unit.name, 1);
        ForLuaHelper.SendMsgToLua("UpdateTaskData", taskData);
        SlotAttack _slotAttack = GetComponent<SlotAttack>();
        if (_slotAttack != null)
        {
            _slotAttack.ReleaseSlot();
        }
        BattleManager.Instance.TryRemoveMachinePatrol(Unit);
        sink = true;
        // Turns the relative 3-second delay into an absolute time. Dying at time 10 starts the
        // sink at 13; with the 5-second destroy at 15, the body drops about 0.6 units at 0.3 units
        // per second.
        sinkDelay += Time.time;
    }
    protected override void OnValidateAttack(object sender, object args)
    {
        // The action arrives as the sender, and the life bar is shown only when this unit is the
        // attacker.
        AttackAction attackAction = sender as AttackAction;
        if(attackAction.source != Unit) return;
        LifeBarView.ShowLifeBar();
        base.OnValidateAttack(sender, args);
    }
    private void LateUpdate() {
        if(sink && Time.time > sinkDelay)
        transform.position -= Vector3.up* sinkSpeed * Time.deltaTime;
    }
    /// <summary>
    /// Empty, so move-start notifications do nothing for monsters.
    /// </summary>
    protected override void OnPerformMoveStart(object sender, object msg)
    {
    }
    void RemoveSector()
    {
        if(DrawHelper.It.sectorsDic.ContainsKey(Unit.Id))
        {
            DrawHelper.It.TryRemoveSectorList(Unit.Id);
        }

        if(sector == null) return;
        DrawHelper.It.RemoveSector(sector);
        sector = null;
    }
    protected override void OnDestroy()
    {
        monsterViews.Remove(this);
        base.OnDestroy();

    }

}
