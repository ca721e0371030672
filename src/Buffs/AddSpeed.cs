/*
 * Temporarily raises a unit's NavMeshAgent speed and shows a ghost trail, then undoes both. Init
 * adds the value from MixControl.GetMix(addSpeed) to the agent. LateUpdate counts whole real-time
 * seconds and calls OnDead when the count reaches MixControl.GetMix(time) or the target's unit
 * dies. OnDead subtracts the same amount, hides the trail and removes this component.
 */
using UnityEngine;
using UnityEngine.AI;
using SyleRel.Extensions;

namespace Buffs
{
    // 加速的实现仅供参考作用
    // 策划 怎么想就怎么实现。
    class AddSpeed : MonoBehaviour
    {
        private float addSpeed;
        private float limitTime;

        private NavMeshAgent _navAgent;

        private UnitView _target;
        //殘影特效
        private GhostShadow ghost;
        int sumTimes;
        /// <summary>
        /// Real-time stamp of the last counted second. realtimeSinceStartup ignores Time.timeScale,
        /// so slowing time does not stretch the buff.
        /// </summary>
        private float lastTime;

        #region 当前buff未做处理
        /// <summary>
        /// 加速的增加值，单位为米
        /// </summary>
        /// <param name="addSpeed">Add speed.</param>
        /// <param name="time">Time.</param>
        /// <param name="target">Target.</param>
        public void Init(float addSpeed, float time, UnitView target)
        {
            Debug.Log(string.Format("<color=yellow>加的速度:{0}  {1}</color>", MixControl.GetMix(addSpeed), MixControl.GetMix(time)));

            this.addSpeed = addSpeed;
            limitTime = time;
            _target = target;
            lastTime = Time.realtimeSinceStartup;
            //殘影特效
            ghost = transform.GetOrAddComponent<GhostShadow>();
            _navAgent = transform.GetOrAddComponent<NavMeshAgent>();
            _navAgent.speed += MixControl.GetMix(addSpeed); 
            ghost.enabled = true; 
        }

        private void OnDead()
        {
            Debug.Log(string.Format("<color=yellow>减去加的速度:{0}</color>", -MixControl.GetMix(addSpeed)));
            // The stored raw value is decoded again, so exactly the amount added in Init is taken
            // off.
            _navAgent.speed -= MixControl.GetMix(addSpeed);
            ghost.enabled = false;
            Debug.Log(string.Format("<color=yellow>当前速度:{0}</color>", _navAgent.speed));

            Destroy(this);
        }

        void LateUpdate()
        {
            if (_target.Unit.IsDead)
            {
                OnDead();
                return;
            }
            // Each tick resets lastTime to the current time. A limit of 3 therefore ends the buff
            // on the third tick, a little over three seconds after Init.
            if ((Time.realtimeSinceStartup - lastTime) >= 1)
            {
                lastTime = Time.realtimeSinceStartup;
                ++sumTimes;
                if (sumTimes >= MixControl.GetMix(limitTime))
                {
                    //到时间后就没有属性了
                    OnDead();
                }
            }
        }
        #endregion
    }
}
