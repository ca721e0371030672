/*
 * Adapts a Lua function to a timer callback: each update calls it, and the timer treats it as
 * finished once the function is released or no longer alive.
 */
using LuaInterface;

namespace LuaFramework {
    internal class LuaTimerBehaviour : ITimerBehaviour {
        private LuaFunction func;

        public LuaTimerBehaviour(LuaFunction func) {
            this.func = func;
        }

        public void TimerUpdate() {
            if(func != null) {
                func.Call();
            }
        }

        public bool IsDiscard() {
            return func == null || !func.IsAlive();
        }

        public void OnDestory() {
            func.Dispose();
            func = null;
        }
    }
}
