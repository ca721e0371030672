/*
 * Shows a child marker while this object is within maxDistance of the listener transform and
 * shrinks the marker as it gets farther away. A pointer release is reported to Lua only when the
 * object is within minDistance. Start resolves the references and caches the scale range, Update
 * recomputes the distance each frame, and OnPointerUp reads that cached distance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TrapClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [Tooltip("摄像机中心")]
    public Transform audioListener;
    [Tooltip("点击对象")]
    public GameObject click;
    [Tooltip("最远距离 就消失")]
    public float maxDistance = 8f;
    [Tooltip("最小距离 点击有效")]
    public float minDistance = 2f;
    [Tooltip("最小比例")]
    public float minRatio = .5f;

    private float offset;


    private RectTransform clickTsf;

    private float distance;
    private bool show;
    private bool controlScale;

    void Start()
    {
        if (audioListener == null)
        {
            audioListener = GameObject.Find("AudioListener").transform;
        }
        if (click == null)
        {
            click = TransformHelper.FindChildByName(transform, "click").gameObject;
        }
        click.SetActive(false);
        show = false;
        controlScale = false;
        clickTsf = click.GetComponent<RectTransform>();
        // Width of the distance band over which the marker scales, which is 6 with the defaults.
        offset = maxDistance - minDistance;
    }


    void Update()
    {
        distance = Vector3.Distance(transform.position, audioListener.position);
        // The show flag makes the marker change state only when maxDistance is crossed, not on
        // every frame.
        if (show == false && distance <= maxDistance)
        {
            show = true;
            controlScale = true;
            ShowObj(true);
        }
        else if (show == true && distance > maxDistance)
        {
            show = false;
            controlScale = false;
            ShowObj(false);
        }

        if (controlScale == true)
        {
            // With the defaults, a distance of 5 gives clamp(3, 0, 6) = 3, so scale = 1 - 3 * 0.5
            // / 6 = 0.75. At 2 or closer the scale is 1, and at 8 it is 0.5.
            float scaleDistance = Mathf.Clamp(distance - minDistance, 0, offset);
            float scale = 1 - (scaleDistance * minRatio / offset);
            ScaleControl(scale);
        }
    }

    private void ScaleControl(float scale)
    {
        clickTsf.localScale = new Vector3(scale, scale, scale);
    }

    private void ShowObj(bool show)
    {
        click.SetActive(show);
    }
    private void SendMsgToLua()
    {
        ForLuaHelper.SendMsgToLua("TrapOnClick", transform.name);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Uses the distance from the last Update, so releases between minDistance and maxDistance
        // are ignored even though the marker is visible.
        if (distance > minDistance)
        {
            return;
        }
        SendMsgToLua();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
