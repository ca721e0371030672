using SyleRel.AspectContainer;
using UnityEngine;
using UnityEngine.AI;

namespace PRIRORIO.Battle
{
    /// <summary>A guard keeps to its post.</summary>
    public class Guard : Aspect
    {
        public Vector3 guardPoint;
        public bool Disabled;
        public int frameInterval;

        public void UpdateDestination(NavMeshAgent agent, out Vector3 destination)
        {
            destination = guardPoint;
        }
    }

    /// <summary>
    /// A patrol walks its points in turn. At the last point a looping route starts again from the
    /// first, and another turns back.
    /// </summary>
    public class Patrol : Aspect
    {
        public Vector3[] patrolPoints;
        public bool isLoop;
        public bool Disabled;

        int m_index;
        int m_step = 1;

        public void UpdateDestination(NavMeshAgent agent, out Vector3 destination)
        {
            Vector3 offset = patrolPoints[m_index] - agent.transform.position;
            offset.y = 0;
            // Reached as the agents count it, within half a unit past the stopping distance.
            if (offset.magnitude <= agent.stoppingDistance + 0.5f && patrolPoints.Length > 1)
            {
                if (isLoop)
                {
                    m_index = (m_index + 1) % patrolPoints.Length;
                }
                else
                {
                    if (m_index + m_step < 0 || m_index + m_step >= patrolPoints.Length)
                    {
                        m_step = -m_step;
                    }
                    m_index += m_step;
                }
            }
            destination = patrolPoints[m_index];
        }
    }

    /// <summary>A plant stays where it was placed.</summary>
    public class Plant : Aspect
    {
        public Vector3 plantPoint;
    }
}
