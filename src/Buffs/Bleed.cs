/*
 * Deals damage over time to one unit: once Init has run, LateUpdate performs a DamageAction from
 * the unit to itself every full second of real, unscaled time. It removes only this component, not
 * its GameObject, once the tick count reaches the limit or the unit dies.
 */
using UnityEngine;
using PRIRORIO.Battle;
using Buffs;

namespace Buffs
{
    class Bleed : MonoBehaviour
    {
        private float damage;
        private float limitTime;
        private UnitView _target;

        private int sumTimes;
        private float lastTime;

        public void Init(float damage, float time,UnitView target)
        {
            this.damage = damage;
            this.limitTime = time;
            this._target = target;
            // Starting the clock here puts the first tick one second after Init.
            lastTime = Time.realtimeSinceStartup;
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (_target.Unit.IsDead)
            {
                Destroy(this);
                return;
            }
            if (Time.realtimeSinceStartup - lastTime >= 1f)
            {
                lastTime = Time.realtimeSinceStartup;
                sumTimes++;
                BattleManager.Instance.Perform(new DamageAction(_target.Unit, _target.Unit, (int)damage.GetMix()));
                if (sumTimes >= limitTime.GetMix())
                {
                    Destroy(this);
                }
            }
        }
    }
}
