using UnityEngine;

namespace SyleRel.AspectContainer
{
    /// <summary>
    /// An implementation of an <see cref="IState" /> that has basic logic.
    /// </summary>
    public abstract class BaseState : Aspect, IState
    {
        protected BaseState()
        {
        }

        /// <summary>Called after the state transitions to this instance.</summary>
        public virtual void Enter()
        {
        }

        /// <summary>
        /// Called when this state is being asked to transition to another state.
        /// </summary>
        public virtual bool CanTransition(IState other)
        {
            // Any transition is allowed by default. An override returning false makes StateMachine
            // keep this state.
            return true;
        }

        /// <summary>
        /// Called after this state is changed to something different and this instance is about to disappear.
        /// </summary>
        public virtual void Exit()
        {
        }
    }
}
