/*
 * Runs game actions as coroutine trees that advance one step per frame. Perform gives the action a
 * fresh ID and a root entry, then starts its sequence; Update resumes each live root and, once one
 * ends, posts the complete notification and forgets it. A sequence validates the action and runs
 * its prepare, perform and cancel phases. Each phase is followed by the reactions that observers
 * queued with AddReaction under the root's ID. For the root action, the death reaper event is then
 * repeated until nothing is queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SyleRel.Notifications;
using SyleRel.AspectContainer;

using CoreSystem;

namespace PRIRORIO.Battle
{
	public class ActionSystem: Aspect, IUpdate
	{
		public const string beginSequenceNotification = "ActionSystem.beginSequenceNotification";
		public const string endSequenceNotification = "ActionSystem.endSequenceNotification";

		public const string deathReaperNotification = "ActionSystem.deathReaperNotification";

		public const string completeNotification = "ActionSystem.completeNotification";

        static uint UIDCounter = 0;

        Dictionary<uint, ActionRoot> m_actionRootDict = new Dictionary<uint, ActionRoot>();
        List<ActionRoot> m_actionRootList = new List<ActionRoot>();

        /// <summary>
        /// Tracks one performed action and every reaction spawned under its ID; openReactions stays
        /// null until the first phase opens a list.
        /// </summary>
        class ActionRoot
        {
            public bool isAlive;
            public uint rootUid;
            public GameAction rootAction;
            public IEnumerator rootSequence;
            public List<GameAction> openReactions;

            public ActionRoot(GameAction action)
            {
                rootAction = action;
                rootUid = rootAction.UniqueID;

                rootSequence = null;
                openReactions = null;
                isAlive = true;
            }
        }   

		public void Perform(GameAction action)
		{
            action.UniqueID = ++UIDCounter;
            ActionRoot newRoot = new ActionRoot(action);
            m_actionRootDict.Add(newRoot.rootUid, newRoot);
            m_actionRootList.Add(newRoot);

            newRoot.rootSequence = Sequence(newRoot.rootUid, action);
            // This MoveNext runs synchronously up to the first yield, so the begin notification,
            // validation and any phases that never yield happen inside Perform.
            newRoot.rootSequence.MoveNext();
		}

        public void AddReaction(uint uid, GameAction action)
        {
            ActionRoot root = null;
            // Reactions for a finished root, or arriving before any phase has opened a list, are
            // dropped; accepted ones take the root's ID.
            if (m_actionRootDict.TryGetValue(uid, out root))
            {
                action.UniqueID = uid;
                if(root.openReactions != null)
                {
                    root.openReactions.Add(action);
                }
            }
        }

        public void Update()
        {
            //清除无用的actionRoot
            if (m_actionRootList.Count == 0)
                return;

            for(int i = 0; i < m_actionRootList.Count; ++i)
            {
                ActionRoot root = m_actionRootList[i];
                if (root.isAlive == true && root.rootSequence != null)
                {
                    //sequence动作已经完成
                    if(root.rootSequence.MoveNext() == false)
                    {
                        this.PostNotification(completeNotification, root.rootAction);
                        root.isAlive = false;
                        m_actionRootDict.Remove(root.rootUid);
                        // Stepping i back after RemoveAt keeps the root that shifts into slot i
                        // from being skipped.
                        m_actionRootList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        private IEnumerator Sequence(uint rootUID, GameAction action)
		{
            //执行动作的额外检查
            this.PostNotification(beginSequenceNotification, action);
            // Failed validation doesn't end the sequence; it marks the action cancelled, so only
            // the cancel phase runs below.
            if(!action.Validate())
            {
                action.Cancel();
            }

			//Do prepare main phase
			var phase = MainPhase(rootUID, action.prepare);
			while (phase.MoveNext())
			{
				yield return null;
			}
			//Do perform main phase
			phase = MainPhase(rootUID, action.perform);
			while (phase.MoveNext())
			{
				yield return null;
			}
			//Do cancel main phase
            phase = MainPhase(rootUID, action.cancel);
            while (phase.MoveNext())
            {
                yield return null;
            }

            //Do death reap main phase
            if (m_actionRootDict[rootUID].rootAction == action)
            {
                phase = EventPhase(rootUID, deathReaperNotification, action, true);
                while (phase.MoveNext())
                {
                    yield return null;
                }
            }

            this.PostNotification(endSequenceNotification, action);
		}

		private IEnumerator MainPhase(uint rootUID, Phase phase)
		{
            bool isActionCancelled = phase.owner.isCanceled;
            bool isCancelPhase = phase.owner.cancel == phase;
            // A normal phase runs only if the action is not cancelled, and the cancel phase only
            // if it is; e.g. a cancelled action at prepare gives true XOR false, so the phase is
            // skipped.
            if (isActionCancelled ^ isCancelPhase)
			{
				yield break;
			}
            // Each phase gets a new list, so observers of this phase's flow queue their reactions
            // here and not in an earlier phase's list.
            List<GameAction> reactions = m_actionRootDict[rootUID].openReactions = new List<GameAction>();

			//Do pre phase
			var flow = phase.Flow(this.Container);
			while (flow.MoveNext())
			{
				yield return null;
			}
			//Do react phase
			flow = ReactPhase(rootUID, reactions);
			while (flow.MoveNext())
			{
				yield return null;
			}
		}

		private IEnumerator ReactPhase(uint rootUID, List<GameAction> reactions)
		{
			reactions.Sort (SortActions);
			for (var i = 0; i < reactions.Count; i++)
			{
				var reaction = reactions [i];
				var subFlow = Sequence(rootUID ,reaction);
				while (subFlow.MoveNext())
				{
					yield return null;
				}
			}
			yield break;
		}

		private IEnumerator EventPhase(uint rootUID, string notification, GameAction action, bool repeats = false)
		{
			List<GameAction> reactions;
			do
			{
                reactions = m_actionRootDict[rootUID].openReactions = new List<GameAction>();
                this.PostNotification(notification, action);

				var phase = ReactPhase(rootUID, reactions);
				while (phase.MoveNext())
				{
					yield return null;
				}
			}while(repeats && reactions.Count > 0);
		}

		int SortActions(GameAction x, GameAction y)
		{
			// Higher priority runs first and ties go by ascending orderOfPlay: priorities 2 and 1
			// put the 2 first, and two priority-1 actions with orderOfPlay 5 and 3 run 3 then 5.
			if(x.priority != y.priority)
			{
				return y.priority.CompareTo(x.priority);
			}
			return x.orderOfPlay.CompareTo(y.orderOfPlay);
		}
	}

	public static class ActionSystemExtensions
	{
		public static void Perform(this IContainer game, GameAction action)
		{
			var actionSystem = game.GetAspect<ActionSystem>();
			actionSystem.Perform(action);
		}

        public static void AddReaction(this IContainer game, uint uid, GameAction action)
        {
            var actionSystem = game.GetAspect<ActionSystem>();
            actionSystem.AddReaction(uid, action);
        }
	}
}
