/*
 * Turns pointer events on this object into notifications that carry the event data. A click also
 * moves the scene object named e_clickEft to the clicked world point and fires its Play animator
 * trigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PRIRORIO.Battle;
using SyleRel.Notifications;

public class TerrainClicker : MonoBehaviour, IPointerUpHandler, IPointerClickHandler, IPointerDownHandler
{
    private GameObject eftGObj;
    private Animator animEft;

    private Vector3 offset = new Vector3(0, 0.2f, 0);

    // Use this for initialization
    void Start()
    {
        // Start needs this object in the scene; otherwise GetComponent is called on null.
        eftGObj = GameObject.Find("e_clickEft");
        animEft = eftGObj.GetComponent<Animator>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        eftGObj.transform.position = eventData.pointerCurrentRaycast.worldPosition + offset;
        animEft.SetTrigger("Play");
        gameObject.PostNotification(MsgDefine.TERRAIN_CLICK, eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        gameObject.PostNotification(MsgDefine.TERRAIN_DRAG_DONE, eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        gameObject.PostNotification(MsgDefine.TERRAIN_MOUSE_DONE, eventData);
    }
}
