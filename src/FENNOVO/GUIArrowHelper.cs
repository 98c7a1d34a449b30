using UnityEngine;

namespace FENNOVO
{
    public class GUIArrowHelper : PrefabInfoInitializer
    {
        public GameObject m_Skull;
        public GameObject m_Shield;

        public void ChangeSkullAndShieldState(bool skull, bool shield)
        {
            m_Skull.SetActive(skull);
            m_Shield.SetActive(shield);
        }
    }
}
