/*
 * Carries only the unit concerned, as a GameAction.
 */
using UnityEngine;

namespace PRIRORIO.Battle
{
    public class MoveStopAction : GameAction
    {
        public Unit source;


        public MoveStopAction(Unit source)
        {
            this.source = source;
        }
    }
}
