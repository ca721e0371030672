/*
 * Fades a renderer's _RimColor alpha linearly to zero over the duration given to Init, then
 * destroys the object.
 */
using UnityEngine;
using SyleRel.Notifications;

public class GhostItem : MonoBehaviour
{

	public MeshRenderer meshRenderer;
	private float duration;
	private float deleteTime;   //死亡时间

	public void Init(float duration) 
	{
		this.duration = duration;
		deleteTime = duration + Time.time;
	}

    private void LateUpdate()
    {
        float leftTime = deleteTime - Time.time;
        // A zero duration gives zero time left on the first frame, so the division below never
        // sees zero.
        if (leftTime <= 0)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            if (meshRenderer.material)
            {
                // With a duration of 2 and 0.5 seconds left, the alpha becomes 0.25.
                float val = leftTime / duration;
                Color rimColor = meshRenderer.material.GetColor("_RimColor");
                rimColor.a = val;
                meshRenderer.material.SetColor("_RimColor", rimColor);
            }
        }
    }
}
