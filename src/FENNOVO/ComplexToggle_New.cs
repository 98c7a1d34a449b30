using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class ComplexToggle_New : Toggle
    {
        public int Index;
        public PrefabObjectUI m_PrefabUIObject;
    }
}
