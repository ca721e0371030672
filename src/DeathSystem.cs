/*
 * Marks units dead in two steps. When the death reaper notification fires, it scans every team's
 * alive units. For each destructible unit that is not yet dead and has hp of zero or below, it
 * queues a DeathAction reaction under the triggering action's ID. Performing that DeathAction then
 * sets IsDead.
 */
using System.Collections.Generic;
using PRIRORIO.Battle;
using SyleRel.AspectContainer;
using SyleRel.Notifications;

/******************************
 * Battle Death System
 * 管理战场所有单位死亡时刻的逻辑
 * 当亡灵收割者的通知被发出之后, 根据unit的hp来决定是否触发死亡
 ******************************/

public class DeathSystem : Aspect, IObserve, IAwake, IDestroy
{
	DataSystem dataSystem;

	public DeathSystem()
	{
	}

	public void Awake()
	{
		dataSystem = Container.GetAspect<DataSystem>();
		this.AddObserver(OnDeathReaperNotification, ActionSystem.deathReaperNotification);
		this.AddObserver(OnPerformDeath, ActionHelper.PerformNotification<DeathAction>(), Container);
	}

	public void Destroy()
	{
		this.RemoveObserver(OnDeathReaperNotification, ActionSystem.deathReaperNotification);
		this.RemoveObserver(OnPerformDeath, ActionHelper.PerformNotification<DeathAction>(), Container);
	}

	void OnDeathReaperNotification(object sender, object args)
	{
		GameAction action = args as GameAction;
		var battle = Container.GetBattle();
		foreach (var team in battle.teams)
		{
			List<Unit> deathList = team.AllAliveUnits;
			foreach (var unit in deathList)
			{
				if(ShouldReap(unit))
				{
					TriggerReap(action, unit);
				}
			}
		}
	}

	void OnPerformDeath(object sender, object args)
	{
		DeathAction action = args as DeathAction;
		IDestructable destructable = action.target;
		destructable.IsDead = true;
	}

	bool ShouldReap(Unit unit)
	{
		var destructable = unit as IDestructable;
		// A unit counts as reapable once CurHp is 0 or less, e.g. CurHp 0 or -5, and only until
		// IsDead is set, so a performed DeathAction stops further reaps of it.
		return destructable != null && !destructable.IsDead && !(destructable.CurHp > 0);
	}

	void TriggerReap(GameAction action, Unit unit)
	{
		var deathAction = new DeathAction(unit);
        Container.AddReaction(action.UniqueID, deathAction);
	}
}
