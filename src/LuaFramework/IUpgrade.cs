namespace LuaFramework
{
    /// <summary>Checks and prepares the resource pack before the game goes on.</summary>
    public interface IUpgrade
    {
        void CheckUpgrade();

        void CheckForceUpgrade();

        void CheckExtractResource();
    }
}
