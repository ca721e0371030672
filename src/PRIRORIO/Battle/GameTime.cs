using UnityEngine;

namespace PRIRORIO.Battle
{
    /// <summary>
    /// The battle's clock: BattleManager starts it and steps it once a frame before the systems
    /// run, and the battle code reads its deltaTime.
    /// </summary>
    public class GameTime
    {
        static GameTime s_instance = new GameTime();
        public static GameTime instance { get { return s_instance; } }

        float m_lastTime;

        public float deltaTime { get; private set; }

        public void Init()
        {
            m_lastTime = Time.time;
            deltaTime = 0f;
        }

        public void UpdateTime()
        {
            deltaTime = Time.time - m_lastTime;
            m_lastTime = Time.time;
        }
    }
}
