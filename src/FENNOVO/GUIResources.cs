using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIResources : MonoBehaviour
    {
        public Text m_Amount;
        public Image m_Icon;

        public void SetResources(int amount)
        {
            m_Amount.text = HelpMethods.GetStringWithCommas(amount);
        }

        public void SetResources(BasicParams.Price.OneResource resource)
        {
            SetResources(resource.m_Amount);
            m_Icon.sprite = ResourceIconDataBase.Instance.GetResourceIcon(resource.m_Type);
        }
    }
}
