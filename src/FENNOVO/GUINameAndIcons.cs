/*
 * Holds a header text and an icon set, and lets callers replace the header text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{ 
    public class GUINameAndIcons : MonoBehaviour
    {
        public Text m_Header;
        public GUIIcons m_Icons;

        public void SetText(string text)
        {
            m_Header.text = text;
        }
    }
}
