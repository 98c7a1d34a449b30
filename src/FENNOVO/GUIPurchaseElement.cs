using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIPurchaseElement : PrefabObjectUI
    {
        public Image m_ElemIcon;
        public Text m_ElemDesc;
    }
}
