using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUIMonsterButton : GUIButtonBase
    {
        public MyMonster m_MyMonster;
        public Image m_Image;
        public Text m_Level;
        public GUIStarsController m_Stars;
        public GameObject m_ActiveMark;

        private PrefabManager.PrefabInfo m_Selection;

        public void SetInfo(MyMonster monster)
        {
            UpdateMonsterValue(monster);
        }

        public virtual void UpdateMonsterValue(MyMonster monster)
        {
            m_MyMonster = monster;
            m_Image.sprite = MonstersIconDataBase.Instance.GetMonsterSprite(monster.m_Monster.m_Params.Params.AssetName);
            SetLevelText(monster);
            m_Stars.SetStars(monster.m_Grade, monster.m_MonsterQuality != GeneralQuality.Common);
        }

        protected virtual void SetLevelText(MyMonster monster)
        {
            m_Level.text = monster.m_Level.ToString();
        }

        public void SetSelected(bool selected)
        {
            m_ActiveMark.SetActive(selected);
        }

        public void Select(PrefabManagerUI.GUIPrefabs selection)
        {
            Deselect();
            m_Selection = PrefabManagerUI.GetInstantiatedPrefab(selection, PrefabManagerUI.GetPrefabInfoUI, null, this, m_Transform);
        }

        public void Deselect()
        {
            if (m_Selection != null)
            {
                m_Selection.ReturnPrefab(this);
                m_Selection = null;
            }
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            Deselect();
            m_MyMonster = null;
        }
    }
}
