/*
 * Aspect that, while awake, applies each DamageAction performed through its container by
 * subtracting the amount from the target's CurHp.
 */
using SyleRel.AspectContainer;
using SyleRel.Notifications;

namespace PRIRORIO.Battle
{
    public class DamageSystem : Aspect, IObserve, IAwake, IDestroy
    {
        public DamageSystem ()
        {
        }

        public void Awake()
        {
            this.AddObserver(OnPerformDamage, ActionHelper.PerformNotification<DamageAction>(), Container);
        }

        public void Destroy()
        {
            this.RemoveObserver(OnPerformDamage, ActionHelper.PerformNotification<DamageAction>(), Container);
        }

        protected void OnPerformDamage(object sender, object msg)
        {
            DamageAction action = msg as DamageAction;
            IDestructable destructable = action.target;
            // Negative amounts heal, as AddAllHeroesHp uses; hp isn't clamped here, so it can go
            // below zero for DeathSystem to reap.
            destructable.CurHp -= action.amount;
        }
    }
}
