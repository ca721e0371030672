// Stand-in for UnityEngine.AI: a NavMeshAgent that walks straight to its destination at speed
// units a second, frame by frame, facing where it goes, and stops within stoppingDistance. There
// is no navigation mesh: every path is complete and Raycast finds no edge.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2,
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_destination;
        bool m_hasPath;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public int avoidancePriority = 50;

        public Vector3 velocity { get; private set; }
        public Vector3 desiredVelocity { get { return velocity; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        public Vector3 destination { get { return m_hasPath ? m_destination : transform.position; } set { SetDestination(value); } }

        /// <summary>The destination is taken at the agent's own height, as if snapped onto the ground.</summary>
        public bool SetDestination(Vector3 target)
        {
            m_destination = new Vector3(target.x, transform.position.y, target.z);
            m_hasPath = true;
            return true;
        }

        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            hit = new NavMeshHit { position = targetPosition };
            return false;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        internal void Step(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!m_hasPath)
            {
                return;
            }
            Vector3 to = m_destination - transform.position;
            to.y = 0;
            float distance = to.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f || deltaTime <= 0)
            {
                return;
            }
            Vector3 dir = to / distance;
            float step = System.Math.Min(speed * deltaTime, distance);
            transform.position += dir * step;
            transform.rotation = Quaternion.LookRotation(dir);
            velocity = dir * speed;
        }
    }
}
