using UnityEngine;

namespace ixteria
{
    /// <summary>
    /// A bar that shows a value out of a maximum in a colour; the drawing is the renderer's.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        private float m_maxValue = 1f;
        private Color m_color = Color.red;

        public float value { get; private set; }

        public void SetMaxValue(float maxValue)
        {
            m_maxValue = maxValue;
        }

        /// <summary>Kept within 0 and the maximum.</summary>
        public void SetValue(float value)
        {
            this.value = Mathf.Clamp(value, 0f, m_maxValue);
        }

        public void SetColor(Color color)
        {
            m_color = color;
        }
    }
}
