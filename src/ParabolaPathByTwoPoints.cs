/*
 * The flight is idle while m_time is negative, and Init starts it from zero. Each Update then
 * moves the object along a straight line with an arc added on top.
 */
using UnityEngine;
using SyleRel.Notifications;

/// <summary>
/// Flies its object from the start to the target on a parabola, then posts OnParabolaFlyEnd from
/// its GameObject.
/// </summary>
public class ParabolaPathByTwoPoints : MonoBehaviour
{
    private const float FLY_TIME = 0.8f;
    private const float HEIGHT_PER_DISTANCE = 0.3f;

    private Vector3 m_start;
    private Vector3 m_target;
    private float m_height;
    private float m_time = -1f;

    public void Init(Vector3 target, Vector3 start)
    {
        m_start = start;
        m_target = target;
        // The peak height grows with the distance, so two points 10 units apart give a peak of 3.
        m_height = Vector3.Distance(start, target) * HEIGHT_PER_DISTANCE;
        m_time = 0f;
        transform.position = start;
    }

    private void Update()
    {
        if (m_time < 0f)
        {
            return;
        }
        m_time += Time.deltaTime;
        float t = Mathf.Clamp(m_time / FLY_TIME, 0f, 1f);
        // 4·h·t·(1−t) is 0 at both ends and h at t = 0.5. With h = 3 and t = 0.25 the lift is
        // 2.25.
        transform.position = m_start + (m_target - m_start) * t + Vector3.up * (4f * m_height * t * (1f - t));
        if (t >= 1f)
        {
            // The flight is stopped before the post, so a handler that calls Init starts a new
            // flight that stays running.
            m_time = -1f;
            gameObject.PostNotification(MsgDefine.ON_PARABOLA_FLY_END);
        }
    }
}
