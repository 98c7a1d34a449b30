using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIButtonWithPrice : TextButton
    {
        public GameObject m_PriceObject;
        public Text m_PriceText;
        public Image m_PriceIcon;
        public Color m_EnoughColor = Color.white;
        public Color m_NotEnoughColor = Color.red;

        private const float AttentionSpeed = 6f;
        private const float AttentionScale = 0.08f;

        public bool SetPrice(BasicParams.Price price, PlayerInfo pInfo = null, int scale = 1)
        {
            if (price == null || price.m_Resourses.Count == 0)
            {
                TurnOffPrice();
                return true;
            }

            BasicParams.Price.OneResource resource = price.m_Resourses[0];
            m_PriceObject.SetActive(true);
            m_PriceText.text = (resource.m_Amount * scale).ToString();
            m_PriceIcon.sprite = ResourceIconDataBase.Instance.GetResourceIcon(resource.m_Type);

            bool enough = pInfo == null || pInfo.IsResourcesEnough(price, scale) == IxvotraErrors.NoError;
            m_PriceText.color = enough ? m_EnoughColor : m_NotEnoughColor;
            return enough;
        }

        public void TurnOffPrice()
        {
            m_PriceObject.SetActive(false);
        }

        public void AnimateForAttention(float time)
        {
            float scale = 1f + AttentionScale * Mathf.Sin(time * AttentionSpeed);
            transform.localScale = PrefabManager.Vector3One * scale;
        }
    }
}
