using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIPurchaseButton : GUIButtonBase
    {
        public Text m_PurchaseName;
        public Image m_PurchaseImage;
        public GameObject m_PriceAndIcon;
        public Image m_PriceIcon;
        public Text m_PriceText;
        public Text m_LongTextPrice;
        public GameObject m_Amounts;
        public Text m_AmountText;
        public Text m_BonusAmountText;
        public GameObject m_MaxAmount;

        public void SetMaxAmount(bool t)
        {
            m_MaxAmount.SetActive(t);
            m_Amounts.SetActive(!t);
        }

        public void SetCustomText(string text)
        {
            m_Amounts.SetActive(true);
            m_AmountText.text = text;
            m_BonusAmountText.gameObject.SetActive(false);
        }

        public void SetAmountNumbers(int amount, int bonus)
        {
            m_Amounts.SetActive(true);
            m_AmountText.text = HelpMethods.GetStringWithCommas(amount);
            m_BonusAmountText.gameObject.SetActive(bonus > 0);
            m_BonusAmountText.text = "+" + HelpMethods.GetStringWithCommas(bonus);
        }

        public void TurnOffAmounts()
        {
            m_Amounts.SetActive(false);
            m_MaxAmount.SetActive(false);
        }
    }
}
