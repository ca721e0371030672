using SyleRel.AspectContainer;
using SyleRel.Notifications;

namespace PRIRORIO.Battle
{
    /// <summary>
    /// An action that the ActionSystem plays through its prepare, perform and cancel phases. Each
    /// phase posts its notification with the container as sender and the action as args.
    /// </summary>
    public class GameAction
    {
        /// <summary>The root's id, shared by its reactions; set by the ActionSystem.</summary>
        public uint UniqueID { get; set; }
        public int priority;
        public int orderOfPlay;
        public bool isCanceled { get; protected set; }
        public readonly Phase prepare;
        public readonly Phase perform;
        public readonly Phase cancel;

        public GameAction()
        {
            prepare = new Phase(this, OnPrepareKeyFrame);
            perform = new Phase(this, OnPerformKeyFrame);
            cancel = new Phase(this, OnCancelKeyFrame);
        }

        public virtual void Cancel()
        {
            isCanceled = true;
        }

        protected virtual void OnPrepareKeyFrame(IContainer game)
        {
            game.PostNotification(ActionHelper.PrepareNotification(GetType()), this);
        }

        protected virtual void OnPerformKeyFrame(IContainer game)
        {
            game.PostNotification(ActionHelper.PerformNotification(GetType()), this);
        }

        protected virtual void OnCancelKeyFrame(IContainer game)
        {
            game.PostNotification(ActionHelper.CancelNotification(GetType()), this);
        }
    }
}
