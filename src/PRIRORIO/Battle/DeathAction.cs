/*
 * Carries the single unit whose death this GameAction reports.
 */
namespace PRIRORIO.Battle
{
    public class DeathAction : GameAction
    {
        public Unit target;

        public DeathAction(Unit target)
        {
            this.target = target;
        }
    }
}
