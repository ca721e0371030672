/*
 * A projectile flies in a straight line toward where its target's hitPoint was when Setup ran, and
 * is destroyed after about one second or on its first valid hit. Setup must run before the first
 * Update. Update moves it on game time. A trigger contact with any UnitView on the target's layer
 * deals damage through BattleManager. Shoot moves the projectile the same way inside a coroutine
 * until arrival or timeout.
 */
using PRIRORIO.Battle;
using UnityEngine;
using System.Collections;
using CoreSystem;
using Buffs;


    public class BulletView : MonoBehaviour
    {


        private UnitView m_target;
        private UnitView _attacker;
        private float m_speed;
        private bool m_isArrive;
        private Vector3 derection;
        private float bornTime;



        public void Setup(UnitView target, float speed,UnitView attacker)
        {
            _attacker = attacker;
            m_target = target;
            m_speed = speed;
            // Aims once; the bullet does not follow a moving target.
            transform.LookAt(target.hitPoint);
            derection = transform.forward;
            bornTime = Time.time;
        }
        void OnTriggerEnter(Collider other)
        {
            UnitView hitTarget = other.GetComponent<UnitView>();
            // Any unit on the target's layer counts as a hit, not only the intended target.
            if (hitTarget != null && m_target.gameObject.layer == hitTarget.gameObject.layer) {
            m_isArrive = true;
        Destroy(gameObject);
            ICombatable weapon = _attacker.Unit as ICombatable;
            // Damage equals the attacker's AttackPoints, which requires the attacker's Unit to be
            // an ICombatable.
            BattleManager.Instance.Perform( new DamageAction(_attacker.Unit, hitTarget.Unit, weapon.AttackPoints));
    }
}

void Update()
    {
        transform.position += derection * (m_speed * GameTime.instance.deltaTime);
    // Lifetime uses real time while movement uses GameTime, so a slowed game time shortens the
    // distance covered.
    if (Time.time - bornTime > 1)
        {
            Destroy(gameObject);
        }
    }

    public IEnumerator Shoot() {
        while (!m_isArrive) {
            if (m_target!=null) {
                if (!m_isArrive) {
                    transform.position += derection * (m_speed * GameTime.instance.deltaTime);
                    if (Time.time - bornTime > 1)
                    {
                        m_isArrive = true;
                    }
                }
            } else {
                m_isArrive = true;
            }
            yield return false;
        }
        if (m_isArrive) {
            Destroy(gameObject);
            yield return true;
        }
    }
}
