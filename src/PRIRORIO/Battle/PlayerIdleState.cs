using SyleRel.AspectContainer;
using SyleRel.Notifications;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIRORIO.Battle
{
    /// <summary>
    /// The player's orders while no other state runs: a ground click sends the current hero to the
    /// point, or gives it the aim point while it aims a skill; a click on another unit, while not
    /// aiming, orders the current hero to attack it. It stops listening when it exits or the
    /// battle is torn down.
    /// </summary>
    public class PlayerIdleState : BaseState, IDestroy
    {
        public override void Enter()
        {
            this.AddObserver(OnTerrainClick, MsgDefine.TERRAIN_CLICK);
            this.AddObserver(OnUnitClick, MsgDefine.ON_UNIT_CLICK);
        }

        public override void Exit()
        {
            this.RemoveObserver(OnTerrainClick, MsgDefine.TERRAIN_CLICK);
            this.RemoveObserver(OnUnitClick, MsgDefine.ON_UNIT_CLICK);
        }

        public void Destroy()
        {
            Exit();
        }

        void OnTerrainClick(object sender, object args)
        {
            HeroView hero = BattleGroundView.Instance.curHeroView;
            if (hero == null)
            {
                return;
            }
            Vector3 point = ((PointerEventData)args).pointerCurrentRaycast.worldPosition;
            if (hero.Unit.IsUsingSkill)
            {
                hero.gameObject.PostNotification(MsgDefine.ON_GET_RELEASE_POS, point);
            }
            else
            {
                hero.gameObject.PostNotification(MsgDefine.UNIT_SET_MOVE_DES, point);
            }
        }

        void OnUnitClick(object sender, object args)
        {
            HeroView hero = BattleGroundView.Instance.curHeroView;
            UnitView target = args as UnitView;
            if (hero == null || target == null || target == hero || hero.Unit.IsUsingSkill)
            {
                return;
            }
            hero.gameObject.PostNotification(MsgDefine.UNIT_SET_ATTACK_TAR, target.Unit);
        }
    }
}
