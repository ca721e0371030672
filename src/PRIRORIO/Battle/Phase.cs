/*
 * Pairs a GameAction with a handler that applies it and an optional viewer coroutine that animates
 * it. Flow steps the viewer one item per yield and calls the handler each time the viewer yields
 * true. If the viewer never yields true, or there is no viewer, the handler runs once after the
 * sequence ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SyleRel.AspectContainer;

namespace PRIRORIO.Battle
{
    public class Phase
    {
        public readonly GameAction owner;
        public readonly Action<IContainer> handler;
        public Func<IContainer, GameAction, IEnumerator> viewer;

        public Phase(GameAction owner)
        {
            this.owner = owner;
        }

        public Phase(GameAction owner, Action<IContainer> handler)
        {
            this.owner = owner;
            this.handler = handler;
        }

        public IEnumerator Flow(IContainer game)
        {
            bool hitKeyFrame = false;

            if (viewer != null)
            {
                var sequence = viewer(game, owner);

                while (sequence.MoveNext())
                {
                    if (handler != null)
                    {
                        // Only a boxed bool true counts as a keyframe; null, false or any other
                        // object is a plain step. A viewer yielding null, true, true therefore
                        // runs the handler twice.
                        bool isKeyframe = sequence.Current is bool ? (bool) sequence.Current : false;

                        if (isKeyframe)
                        {
                            hitKeyFrame = true;
                            //APPLY
                            handler(game);
                        }
                    }
                    yield return null;
                }
            }
            if (!hitKeyFrame && handler != null)
            {
                //APPLY
                handler(game);
            }
        }
    }
}
