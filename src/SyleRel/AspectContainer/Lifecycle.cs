namespace SyleRel.AspectContainer
{
    /// <summary>Called by AwakeExtensions.Awake once the container is built.</summary>
    public interface IAwake
    {
        void Awake();
    }

    /// <summary>Called once a frame by BattleManager.Update.</summary>
    public interface IUpdate
    {
        void Update();
    }

    /// <summary>Called by DestroyExtensions.Destroy when the container is torn down.</summary>
    public interface IDestroy
    {
        void Destroy();
    }
}
