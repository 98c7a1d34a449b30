// Stand-in for UnityEngine.UI.Image (Unity UI): keeps the sprite and fill set on it; nothing is rendered.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        // Clamped to 0..1 as in Unity.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                value = Mathf.Clamp01(value);
                if (m_FillAmount == value)
                {
                    return;
                }
                m_FillAmount = value;
                SetVerticesDirty();
            }
        }
    }
}
