/*
 * Pulls this object's live particles toward a UI target. Every frame while the system plays, each
 * particle older than startLifeTime seconds moves in x and y toward the target by at most speed
 * units, keeping its own z. The edited particles are then written back.
 */
using UnityEngine;

namespace ixteria
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticlePointMove : MonoBehaviour
    {
        private ParticleSystem m_system;
        private ParticleSystem.Particle[] m_particleArray;
        private int m_particleCount;

        public RectTransform target;
        public float speed = 0.1f;
        public float startLifeTime=0.1f;

        void Awake()
        {
            m_system = GetComponent<ParticleSystem>();
            // The buffer is sized once to maxParticles, so every live particle fits in a single
            // read.
            m_particleArray = new ParticleSystem.Particle[m_system.maxParticles];
        }

        void Update()
        {
            if (target && m_system && m_system.isPlaying)
            {
                m_particleCount = m_system.GetParticles(m_particleArray);
                // Particles in local space are compared with the target in the system's own space.
                Vector3 targetPos = m_system.main.simulationSpace == ParticleSystemSimulationSpace.Local ? transform.InverseTransformPoint(target.position) : target.position;
                for (int i = 0; i < m_particleCount; i++)
                {
                    if (m_particleArray[i].startLifetime - m_particleArray[i].remainingLifetime >= startLifeTime)
                    {
                        Vector3 idlePos = m_particleArray[i].position;
                        Vector3 desPos = new Vector3(targetPos.x, targetPos.y, idlePos.z);
                        // The step is per frame and not scaled by deltaTime: speed 0.1 at 60
                        // frames per second covers up to 6 units a second.
                        m_particleArray[i].position = Vector3.MoveTowards(idlePos, desPos, speed);
                    }
                }
                m_system.SetParticles(m_particleArray, m_particleCount);
            }
        }

        public void Play()
        {
            // Only a stopped system is restarted, and Play(true) starts its child systems as well.
            if (m_system.isStopped)
            {
                m_system.Play(true);
            }
        }
    }
}
