namespace LuaFramework
{
    /// <summary>A timer that GameManager ticks once a frame until it is discarded.</summary>
    public interface ITimerBehaviour
    {
        void TimerUpdate();

        bool IsDiscard();

        void OnDestory();
    }
}
