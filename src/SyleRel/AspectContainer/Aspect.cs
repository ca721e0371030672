namespace SyleRel.AspectContainer
{
    /// <summary>
    /// An <see cref="IAspect"/> that has base Aspect capabilities.
    /// </summary>
    public class Aspect : IAspect
    {
        /// <inheritdoc/>
        public IContainer Container { get; set; }
    }
}
