using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class TextButton : GUIButtonBase, ITextable
    {
        public Text m_Header;

        public void SetText(string text)
        {
            m_Header.text = text;
        }

        public void SetLocalizedText(string key)
        {
            m_Header.text = LocalizeHelper.LocalizeString(key);
        }
    }
}
