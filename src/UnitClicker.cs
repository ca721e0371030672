using UnityEngine;
using UnityEngine.EventSystems;
using SyleRel.Notifications;

/// <summary>
/// A click on a unit posts OnUnitClick with its view; a click on a hero also selects it.
/// </summary>
public class UnitClicker : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        UnitView view = GetComponent<UnitView>();
        view.PostNotification(MsgDefine.ON_UNIT_CLICK, view);
        if (view is HeroView)
        {
            view.PostNotification(MsgDefine.PLAYER_SELECTED, view);
        }
    }
}
