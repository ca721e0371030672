/*
 * Builds notification names by joining an action type's short name to a phase suffix. GameAction
 * posts these names in its prepare, perform and cancel phases, so an observer must build the same
 * string to hear them.
 */
using System;

namespace PRIRORIO.Battle
{
    /// <summary>
    /// Names the notifications of an action type's phases, e.g. "MoveAction.PerformNotification".
    /// </summary>
    public static class ActionHelper
    {
        public static string PrepareNotification<T>() { return PrepareNotification(typeof(T)); }
        public static string PerformNotification<T>() { return PerformNotification(typeof(T)); }
        public static string ValidateNotification<T>() { return ValidateNotification(typeof(T)); }

        /// <summary>
        /// Type.Name drops the namespace, so PRIRORIO.Battle.MoveAction gives
        /// "MoveAction.PrepareNotification".
        /// </summary>
        public static string PrepareNotification(Type type) { return type.Name + ".PrepareNotification"; }
        public static string PerformNotification(Type type) { return type.Name + ".PerformNotification"; }
        public static string CancelNotification(Type type) { return type.Name + ".CancelNotification"; }
        public static string ValidateNotification(Type type) { return type.Name + ".ValidateNotification"; }
    }
}
