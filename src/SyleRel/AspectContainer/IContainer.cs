using System.Collections.Generic;

namespace SyleRel.AspectContainer
{
    /// <summary>
    /// Holds aspects under string keys; an aspect added without a key is stored under its type name.
    /// </summary>
    public interface IContainer
    {
        T AddAspect<T>(string key = null) where T : IAspect, new();

        T AddAspect<T>(T aspect, string key = null) where T : IAspect;

        T GetAspect<T>(string key = null) where T : IAspect;

        ICollection<IAspect> Aspects();
    }
}
