using System;
using System.Collections.Generic;

namespace SyleRel.AspectContainer
{
    /// <summary>
    /// An implementation of the <see cref="T:SyleRel.AspectContainer.IContainer" />.
    /// </summary>
    public class Container : IContainer
    {
        private Dictionary<string, IAspect> aspects = new Dictionary<string, IAspect>();

        /// <inheritdoc />
        public T AddAspect<T>(string key = null) where T : IAspect, new()
        {
            // Builds T with its parameterless constructor, then registers it like a supplied
            // aspect.
            return this.AddAspect<T>(Activator.CreateInstance<T>(), key);
        }

        /// <inheritdoc />
        public T AddAspect<T>(T aspect, string key = null) where T : IAspect
        {
            // Without a key the type name is used, so two aspects of one type need distinct keys.
            // Add throws on a duplicate key.
            key = key ?? typeof(T).Name;
            this.aspects.Add(key, (IAspect)aspect);
            aspect.Container = (IContainer)this;
            return aspect;
        }

        /// <inheritdoc />
        public T GetAspect<T>(string key = null) where T : IAspect
        {
            key = key ?? typeof(T).Name;
            // A missing key gives default(T). An aspect of another type stored under this key
            // makes the cast throw.
            T obj = this.aspects.ContainsKey(key) ? (T)this.aspects[key] : default(T);
            return obj;
        }

        /// <inheritdoc />
        public System.Collections.Generic.ICollection<IAspect> Aspects()
        {
            return (System.Collections.Generic.ICollection<IAspect>)this.aspects.Values;
        }
    }
}
