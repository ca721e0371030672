/*
 * Carries a unit and the world position it should move to, as a GameAction.
 */
using UnityEngine;

namespace PRIRORIO.Battle
{
    public class MoveAction : GameAction
    {
        public Unit source;
        public Vector3 des;

        public MoveAction(Unit source, Vector3 des)
        {
            this.source = source;
            this.des = des;
        }
    }
}
