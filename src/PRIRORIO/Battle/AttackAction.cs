/*
 * Carries the attacking unit and the attacked unit of one attack as a GameAction.
 */
namespace PRIRORIO.Battle
{
    public class AttackAction : GameAction
    {
        public Unit source;
        public Unit target;

        public AttackAction(Unit source, Unit target)
        {
            this.source = source;
            this.target = target;
        }
    }
}
