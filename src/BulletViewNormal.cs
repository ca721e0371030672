/*
 * Moves a plain projectile toward a point 1.5 units above the target, and destroys it one second
 * after Setup.
 */
using UnityEngine;
using PRIRORIO.Battle;

    public class BulletViewNormal : MonoBehaviour
    {
        GameObject m_target;
        float m_speed;
        bool m_isArrive;
        Vector3 derection;

        public void Setup(GameObject target, float speed)
        {
            this.m_target = target;
            this.m_speed = speed;
            Destroy(this.gameObject, 1);
            // The direction is not normalized, so speed scales with distance: a target 10 units
            // away at speed 2 gives 20 units per second.
            derection = m_target.transform.position + new Vector3(0, 1.5f, 0) - transform.position;
        }
    void Update()
    {
        transform.position += derection * (m_speed * GameTime.instance.deltaTime);
        
    }
}
