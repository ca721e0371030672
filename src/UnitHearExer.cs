/*
 * Tracks the most recent noise this unit hears. It listens for performed NoiseActions, and a noise
 * within earshot sets a grounded position plus a flag that lasts one second of game time. NoisyPos
 * keeps its last value after HasNoise clears.
 */
using UnityEngine;
using PRIRORIO.Battle;
using SyleRel.Extensions;
using SyleRel.Notifications;

public class UnitHearExer : MonoBehaviour
{
    const int NOISY_STAY_TIME = 1;

    IHearable m_unit;
    float m_timer;
    Vector3 m_noisyPos;
    bool m_hasNoise;

    public Vector3 NoisyPos { get { return m_noisyPos; } }
    public bool HasNoise { get { return m_hasNoise; } }

    private void Awake()
    {
        m_unit = GetComponent<UnitView>().Unit as IHearable;
        this.AddObserver(OnPerformNoise, ActionHelper.PerformNotification<NoiseAction>());
    }

    private void OnDestroy()
    {
        // Pairs with the AddObserver in Awake, using the same handler and notification key.
        this.RemoveObserver(OnPerformNoise, ActionHelper.PerformNotification<NoiseAction>());
    }

    private void OnPerformNoise(object sender, object msg)
    {
        NoiseAction noiseAction = msg as NoiseAction;
        // Earshot grows with the noise's amount: an amount of 3 and a HearRange of 5 reach 8 units
        // from this transform.
        if ((transform.position - noiseAction.position).magnitude <= noiseAction.amount + m_unit.HearRange)
        {
            SetNoisePos(noiseAction.position.Ground());
        }
    }

    public void SetNoisePos(Vector3 pos)
    {
        m_hasNoise = true;
        m_timer = NOISY_STAY_TIME;
        m_noisyPos = pos;
    }

    private void Update()
    {
        if (m_timer > 0)
        {
            m_timer -= GameTime.instance.deltaTime;
            if (m_timer <= 0)
            {
                m_hasNoise = false;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, m_unit.HearRange);
    }
}
