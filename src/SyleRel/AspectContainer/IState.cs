namespace SyleRel.AspectContainer
{
    /// <summary>
    /// A state that a StateMachine enters, asks before leaving, and exits.
    /// </summary>
    public interface IState : IAspect
    {
        void Enter();

        bool CanTransition(IState other);

        void Exit();
    }
}
