/*
 * Aspect driving unit movement from views. Validating a MoveStartAction sets IsMoving and the
 * destination, unless the unit is still in the early part of its attack cooldown; validating a
 * MoveStopAction clears IsMoving. Each Update copies each moving unit's view position into its
 * unit. It performs a MoveAction on every sixth frame so noise can react. Once a unit is within
 * the stop distance, it performs a MoveStopAction.
 */
using System.Collections.Generic;

using SyleRel.Extensions;
using SyleRel.Notifications;
using SyleRel.AspectContainer;


namespace PRIRORIO.Battle
{
	public class MoveSystem: Aspect, IObserve, IUpdate, IAwake, IDestroy
	{
        /// <summary>
        /// Compared with a squared distance, so units stop within 0.35 units of the destination.
        /// </summary>
        public const float SQR_STOP_DISTANCE = 0.1225f;
        public const int NOISE_INTERVAL = 5;

        private int m_noiseCounter = 0;

		public MoveSystem ()
        {
		}
        
		public void Awake()
		{
			this.AddObserver(OnValidateStartMove, ActionHelper.ValidateNotification<MoveStartAction>());
			this.AddObserver(OnValidateStopMove, ActionHelper.ValidateNotification<MoveStopAction>());
		}

		public void Destroy()
		{
			this.RemoveObserver(OnValidateStartMove, ActionHelper.ValidateNotification<MoveStartAction>());
			this.RemoveObserver(OnValidateStopMove, ActionHelper.ValidateNotification<MoveStopAction>());
		}

        public void Update()
        {
            // The counter runs 5, 4, 3, 2, 1, 0 and then wraps back to NOISE_INTERVAL, so
            // MoveActions fire on the first Update and then on every sixth.
            m_noiseCounter--;
            if(m_noiseCounter < 0)
            {
                m_noiseCounter = NOISE_INTERVAL;
            }

            List<UnitView> allUnitViewList = BattleManager.Instance.GetAllUnitView();
            foreach(UnitView unitView in allUnitViewList)
            {
                if(unitView != null && unitView.Unit != null)
                {
                    IMovable movable = unitView.Unit as IMovable;
                    if(movable.IsMoving == true)
                    {
                        unitView.Unit.position = unitView.transform.position;
                        if(m_noiseCounter == NOISE_INTERVAL)
                        {
                            Container.Perform(new MoveAction(unitView.Unit, unitView.Unit.position));
                        }
                        //检测是否到达指定位置
						var sqr = (unitView.Unit.position - movable.DesPos).sqrMagnitude;
						if (sqr <= SQR_STOP_DISTANCE) 
                        {
							Container.Perform(new MoveStopAction(unitView.Unit));
                        }
                    }
                }
            }
        }

		protected void OnValidateStartMove(object sender, object msg)
		{
            MoveStartAction action = sender as MoveStartAction;
            ICombatable combatUnit = action.source as ICombatable;
            // Movement is refused only in the first AttackRecover time after an attack: with
            // AttackFreq 2 and AttackRecover 0.5, AttackCD 1.8 exceeds 1.5 and blocks, while 1.2
            // allows.
            if(combatUnit != null && combatUnit.AttackCD > 0 && combatUnit.AttackCD > combatUnit.AttackFreq - combatUnit.AttackRecover)
            {
                (msg as Validator).Invalidate();
            }
            else
            {
                IMovable movable = action.source as IMovable;
                movable.IsMoving = true;
                movable.DesPos = action.des;
            }
		}

		protected void OnValidateStopMove(object sender, object msg)
		{
            MoveStopAction action = sender as MoveStopAction;
            IMovable movable = action.source as IMovable;
			if (movable == null) 
            {
                return;
            }

			movable.IsMoving = false;
		}
	}
}
