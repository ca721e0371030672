/*
 * Drives a shader float named _percent on all child Images through a DOTween tween. Init runs
 * once: it clones the shared UIColor material and assigns the clone to every Image present at that
 * moment, so children added later keep their old material. The clone is destroyed along with the
 * component. DOWhite attaches the component on demand and returns the tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ixteria
{
    public class ImageWhiteAnim : MonoBehaviour
    {
        private Image[] m_images;

        private bool m_isInited = false;

        private float m_percent = 0;

        private Material material;

        void Start()
        {
        }

        public  void Init()
        {
            if (!m_isInited)
            {
                Material tempMaterial=LuaFramework.LuaHelper.GetAtlasManager().GetMaterial("UIColor");
                material=Instantiate(tempMaterial);
                m_images = GetComponentsInChildren<Image>();
                for (int i = 0; i < m_images.Length; i++)
                {
                    m_images[i].material = material;
                }
                m_isInited = true;
            }
        }

        public Tweener Play(float endValue, float duration)
        {
            if (!m_isInited)
            {
                Init();
            }
            // Each tween starts from the last value reached. After a tween to 0.4 finishes,
            // Play(1, 0.5f) animates from 0.4 to 1 over 0.5 seconds.
            Tweener tweener = DOTween.To(() => m_percent, (v) =>
            {
                m_percent = v;
                for (int i = 0; i < m_images.Length; i++)
                {
                    m_images[i].material.SetFloat("_percent", v);
                }
            },
            endValue, duration);

            return tweener;
        }

        void OnDestroy()
        {
            if (material != null)
            {
                Destroy(material);
            }
        }
    }

    /// <summary>
    /// Image动画工具类拓展。
    /// </summary>
    public static class ImageWhiteAnimExpansion
    {
        public static Tweener DOWhite(this Image image, float endValue, float duration)
        {
            var animation = image.GetComponent<ImageWhiteAnim>();
            if (animation == null)
            {
                animation = image.gameObject.AddComponent<ImageWhiteAnim>();
            }
            return animation.Play(endValue, duration);
        }
    }
}
