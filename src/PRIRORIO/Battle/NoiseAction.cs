/*
 * Carries the unit making a noise, the world position of the noise and a float amount, as a
 * GameAction.
 */
using UnityEngine;

namespace PRIRORIO.Battle
{
    public class NoiseAction : GameAction
    {
        public Unit source;
        public Vector3 position;
        public float amount;
        public NoiseAction(Unit source, Vector3 position, float amount)
        {
            this.source = source;
            this.position = position;
            this.amount = amount;
        }
    }
}
