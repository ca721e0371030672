/*
 * Stores aspects in a dictionary under string keys and points each added aspect's Container back
 * at this instance.
 */
using System.Collections.Generic;

namespace SyleRel.AspectContainer
{
    /// <summary>
    /// An implementation of the <see cref="IContainer" />.
    /// </summary>
    public class Container : IContainer
    {
        private Dictionary<string, IAspect> aspects = new Dictionary<string, IAspect>();

        /// <inheritdoc />
        public T AddAspect<T>(string key = null) where T : IAspect, new()
        {
            return this.AddAspect<T>(new T(), key);
        }

        /// <inheritdoc />
        public T AddAspect<T>(T aspect, string key = null) where T : IAspect
        {
            // The default key is the type's simple name, so only one unkeyed aspect per type fits:
            // a second unkeyed StateMachine makes Dictionary.Add throw. GetAspect returns null for
            // a missing key.
            key = key ?? typeof(T).Name;
            this.aspects.Add(key, aspect);
            aspect.Container = this;
            return aspect;
        }

        /// <inheritdoc />
        public T GetAspect<T>(string key = null) where T : IAspect
        {
            key = key ?? typeof(T).Name;
            return this.aspects.ContainsKey(key) ? (T)this.aspects[key] : default(T);
        }

        /// <inheritdoc />
        public ICollection<IAspect> Aspects()
        {
            return this.aspects.Values;
        }
    }
}
