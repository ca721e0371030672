namespace SyleRel.AspectContainer
{
    /// <summary>
    /// A part of a container; the container sets itself here when the aspect is added.
    /// </summary>
    public interface IAspect
    {
        IContainer Container { get; set; }
    }
}
