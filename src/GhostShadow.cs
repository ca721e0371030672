using UnityEngine;

/// <summary>
/// The speed skill's after-image: while enabled, it leaves a fading GhostItem where the object
/// stands every SPAWN_INTERVAL seconds.
/// </summary>
public class GhostShadow : MonoBehaviour
{
    private const float SPAWN_INTERVAL = 0.1f;
    private const float GHOST_DURATION = 0.5f;

    private float m_nextTime;

    private void Update()
    {
        if (Time.time < m_nextTime)
        {
            return;
        }
        m_nextTime = Time.time + SPAWN_INTERVAL;
        GameObject ghost = new GameObject(name + "_ghost");
        ghost.transform.position = transform.position;
        ghost.transform.rotation = transform.rotation;
        GhostItem item = ghost.AddComponent<GhostItem>();
        item.meshRenderer = ghost.AddComponent<MeshRenderer>();
        item.Init(GHOST_DURATION);
    }
}
