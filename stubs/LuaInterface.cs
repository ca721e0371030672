// Stand-in for ToLua's LuaInterface. The Lua side is not in this repository: whoever plays it (the
// example, a test) hands in a LuaFunction made from a C# delegate.
using System;

namespace LuaInterface
{
    public class LuaFunction
    {
        Action<object[]> m_func;

        public LuaFunction(Action<object[]> func) { m_func = func; }

        public void Call(params object[] args)
        {
            if (m_func == null)
            {
                throw new ObjectDisposedException("LuaFunction");
            }
            m_func(args);
        }

        public bool IsAlive() { return m_func != null; }

        public void Dispose() { m_func = null; }
    }

    public class LuaTable
    {
        public void Dispose() { }
    }
}
