namespace SyleRel.AspectContainer
{
    /// <summary>
    /// An implementation of a state machine concept to handle IState's.
    /// </summary>
    public class StateMachine : Aspect
    {
        /// <summary>The current state, is set after Change State</summary>
        public IState currentState { get; private set; }

        /// <summary>The previous state from the last Change State</summary>
        public IState previousState { get; private set; }

        /// <summary>
        /// Changes the state machine to the given IState type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void ChangeState<T>() where T : class, IState, new()
        {
            IState currentState = this.currentState;
            // Each state type is created once, stored under its type name, and reused on later
            // changes.
            T state = this.Container.GetAspect<T>() ?? this.Container.AddAspect<T>();
            if (currentState != null)
            {
                // Changing to the current state does nothing, so Exit and Enter do not run again.
                if (currentState == state)
                {
                    return;
                }
                if (!currentState.CanTransition(state))
                {
                    return;
                }

                // The old state exits before the new one is set and entered.
                currentState.Exit();
            }

            this.currentState = state;
            // On the first change previousState becomes null.
            this.previousState = currentState;
            state.Enter();
        }
    }
}
