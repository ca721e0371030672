/*
 * Carries a unit and a destination position, as a GameAction type distinct from MoveAction.
 */
using UnityEngine;

namespace PRIRORIO.Battle
{
    public class MoveStartAction : GameAction
    {
        public Unit source;
        public Vector3 des;

        public MoveStartAction(Unit source, Vector3 des)
        {
            this.source = source;
            this.des = des;
        }
    }
}
