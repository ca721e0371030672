/*
 * Carries who deals damage to whom, along with the integer amount, as a GameAction.
 */
namespace PRIRORIO.Battle
{
    public class DamageAction : GameAction
    {
        public Unit source;
        public Unit target;
        public int amount;

        public DamageAction(Unit source, Unit target, int amount)
        {
            this.source = source;
            this.target = target;
            this.amount = amount;
        }
    }
}
