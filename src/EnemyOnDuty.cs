/*
 * Holds a single read-write flag, true by default.
 */
using UnityEngine;

public class EnemyOnDuty : MonoBehaviour
{
    bool m_isOnDuty = true;

    public bool IsOnDuty { get { return m_isOnDuty; } set { m_isOnDuty = value; } }
}
