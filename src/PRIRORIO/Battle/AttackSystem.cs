/*
 * Aspect enforcing attack cooldowns. Each Update it lowers, by the frame delta time, the AttackCD
 * of every combat unit in every team's alive list, skipping destructible units that are dead. When
 * an AttackAction is validated, a unit still cooling down invalidates it; otherwise the cooldown
 * restarts at AttackFreq. It also holds a handler that turns an attack into a DamageAction
 * reaction of the source's AttackPoints.
 */
using SyleRel.Extensions;
using SyleRel.Notifications;
using SyleRel.AspectContainer;

using CoreSystem;

namespace PRIRORIO.Battle
{
	public class AttackSystem : Aspect, IObserve, IUpdate, IAwake, IDestroy
	{

		public AttackSystem ()
		{
		}

		public void Awake()
		{
			this.AddObserver(OnValidateAttack, ActionHelper.ValidateNotification<AttackAction>());
		}

		public void Destroy()
		{
			this.RemoveObserver(OnValidateAttack, ActionHelper.ValidateNotification<AttackAction>());
		}

		public void Update()
		{
			var dataSystem = Container.GetAspect<DataSystem>();
			var teams = dataSystem.Battle.teams;
			for (var j = 0; j < teams.Count; j++) 
            {
				var team = teams [j];
				for (var i = 0; i < team.AllAliveUnits.Count; i++) 
				{
					var unit = team.AllAliveUnits [i];
					ICombatable combatUnit = unit as ICombatable;
                    // Only positive cooldowns count down, so AttackCD can end slightly below zero,
                    // e.g. 0.01 minus a 0.02 delta gives -0.01, which still allows an attack.
                    if(combatUnit != null && combatUnit.AttackCD > 0)
                    {
                        IDestructable destructable = unit as IDestructable;
                        if(destructable == null || destructable.IsDead == false)
                        {
                            combatUnit.AttackCD -= GameTime.instance.deltaTime;
                        }
                    }
				}
			}
		}

		protected void OnValidateAttack(object sender, object args)
		{
            AttackAction action = sender as AttackAction;
            ICombatable combatUnit = action.source as ICombatable;
            if(combatUnit.AttackCD > 0)
            {
                (args as Validator).Invalidate();
            }
            else
            {
                combatUnit.AttackCD = combatUnit.AttackFreq;
            }
		}

		protected void OnPerformAttack(object sender, object msg)
		{
			AttackAction action = msg as AttackAction;
			ICombatable combatUnit = action.source as ICombatable;
			Container.AddReaction(action.UniqueID, new DamageAction(action.source, action.target, combatUnit.AttackPoints));
		}
	}
}
