/*
 * Carries the unit view to turn and whether it is running, as a GameAction.
 */
using UnityEngine;

namespace PRIRORIO.Battle
{
    public class LookDirectionAction : GameAction
    {
        public UnitView source;
        public bool isRun;


        public LookDirectionAction(UnitView _view, bool isRun)
        {
            source = _view;
            this.isRun = isRun;
        }
    }
}
