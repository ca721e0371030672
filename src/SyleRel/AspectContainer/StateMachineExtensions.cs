namespace SyleRel.AspectContainer
{
    /// <summary>
    /// A set of extension methods to add to the <see cref="StateMachine"/>.
    /// </summary>
    public static class StateMachineExtensions
    {
        /// <summary>
        /// Used to change the state of a container with a StateMachine Aspect.
        /// </summary>
        /// <param name="game">The game holding the aspect.</param>
        /// <typeparam name="T">The specified state object.</typeparam>
        public static void ChangeState<T>(this IContainer game) where T : class, IState, new()
        {
            // Needs a StateMachine under its default key. Without one this call throws a null
            // reference.
            StateMachine aspect = game.GetAspect<StateMachine>();
            aspect.ChangeState<T>();
        }
    }
}
