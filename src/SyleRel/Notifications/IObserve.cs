namespace SyleRel.Notifications
{
    /// <summary>
    /// Marks a system that adds its observers in Awake and removes them in Destroy.
    /// </summary>
    public interface IObserve
    {
    }
}
