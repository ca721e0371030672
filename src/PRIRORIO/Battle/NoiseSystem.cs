/*
 * Aspect that makes noisy units emit NoiseActions as reactions to their own actions. A performed
 * MoveAction queues noise at the move destination with the unit's MoveVolume. A prepared
 * AttackAction queues noise at the attacker's position with its AttackVolume. Units that aren't
 * INoisy emit nothing.
 */
using SyleRel.Extensions;
using SyleRel.Notifications;
using SyleRel.AspectContainer;

using PRIRORIO.Battle;

namespace PRIRORIO.Battle
{
	public class NoiseSystem: Aspect, IObserve, IAwake, IDestroy
	{
        public NoiseSystem ()
        {
        }

        public void Awake()
        {
            this.AddObserver(OnPerformMove, ActionHelper.PerformNotification<MoveAction>(), Container);
            this.AddObserver(OnPrepareAttack, ActionHelper.PrepareNotification<AttackAction>(), Container);
        }

        public void Destroy()
        {
            this.RemoveObserver(OnPerformMove, ActionHelper.PerformNotification<MoveAction>(), Container);
            this.RemoveObserver(OnPrepareAttack, ActionHelper.PrepareNotification<AttackAction>(), Container);
        }

        protected void OnPerformMove(object sender, object msg)
        {
            MoveAction action = msg as MoveAction;
            INoisy noisyUnit = action.source as INoisy;
            if (noisyUnit != null)
            {
                Container.AddReaction(action.UniqueID, new NoiseAction(
                    action.source, action.des, noisyUnit.MoveVolume));
            }
        }

        protected void OnPrepareAttack(object sender, object msg)
        {
            AttackAction action = msg as AttackAction;
            INoisy noisyUnit = action.source as INoisy;
            if (noisyUnit != null)
            {
                // This is hooked on the prepare phase, so the noise reaction runs right after
                // prepare and before the attack's perform phase.
                Container.AddReaction(action.UniqueID, new NoiseAction(
                    action.source, action.source.position, noisyUnit.AttackVolume));
            }
        }
	}
}
