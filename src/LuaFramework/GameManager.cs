using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// The start of the game: it checks and extracts the resource pack, then loads the game data.
    /// It also ticks the Lua timers.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        private IUpgrade m_upgrade;
        private List<ITimerBehaviour> m_timers = new List<ITimerBehaviour>();

        private void Start()
        {
            m_upgrade = AppConst.UpdateMode ? new UpgradeAlpha(this) : new Upgrade(this);
            m_upgrade.CheckUpgrade();
        }

        private void Update()
        {
            foreach (ITimerBehaviour timer in m_timers.ToArray())
            {
                if (timer.IsDiscard())
                {
                    timer.OnDestory();
                    m_timers.Remove(timer);
                }
                else
                {
                    timer.TimerUpdate();
                }
            }
        }

        public void SendMessageCommand(string name, object body)
        {
            AppFacade.Instance.SendMessageCommand(name, body);
        }

        /// <summary>The pack is ready: the game goes on with its data.</summary>
        public void OnResourceInited()
        {
            CoreSystem.FileControl.Init();
        }

        /// <summary>Called by the Lua side: the function is called once a frame while it lives.</summary>
        public void AddTimer(LuaFunction func)
        {
            m_timers.Add(new LuaTimerBehaviour(func));
        }
    }
}
