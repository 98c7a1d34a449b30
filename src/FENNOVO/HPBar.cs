using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    //! initializer of the "UI/Prefabs/HPBarPrefab" prefab: the bars, badge, gesture, labels and buff icons over a monster
    public class HPBar : PrefabObjectUI
    {
        public GameObject m_GestureObject;
        public Image m_GestureImage;
        public Image m_ImageHP;
        public Image m_ImageHPBack;
        public Image m_ImageEnergy;
        public Image m_ImageAttack;
        public Image m_ElementImage;
        public Image m_QualityImage;
        public Text m_Level;
        public Transform m_LabelsParent;
        public Transform m_BuffsParent;

        private const float HPBackSpeed = 0.5f;
        private const float ShakeTime = 0.3f;
        private const float ShakeAmplitude = 5f;

        private float m_MobHeight = -1f;
        private bool m_Shaking;
        private Vector3 m_ShakeOrigin;
        private Dictionary<BuffBase, PrefabManagerUI.PrefabInfoUI> m_BuffIcons = new Dictionary<BuffBase, PrefabManagerUI.PrefabInfoUI>();

        #region Badge

        public void SetElementType(ElementType type)
        {
            m_ElementImage.color = BasicParams.GetColorFromElement(type);
        }

        public void SetLevel(int level)
        {
            m_Level.text = level.ToString();
        }

        public void SetQuality(GeneralQuality quality)
        {
            m_QualityImage.color = BasicParams.GetColorFromQuality(quality);
        }

        public void SetMobHeight(float height, bool force)
        {
            if (force || Mathf.Abs(m_MobHeight - height) > 0.01f)
            {
                m_MobHeight = height;
                m_Transform.localPosition = new Vector3(0f, height, 0f);
            }
        }

        public void SetGesture(GameGestures.GestureType type)
        {
            bool show = type != GameGestures.GestureType.None;
            m_GestureObject.SetActive(show);
            if (show)
                m_GestureImage.sprite = GesturesIconDataBase.Instance.GetGestureSprite(type.ToString());
        }

        #endregion

        #region Bars

        public void SetEnergyValue(float value)
        {
            m_ImageEnergy.fillAmount = value;
        }

        public void SetAttackValue(float value)
        {
            m_ImageAttack.fillAmount = value;
        }

        //! animated: the back bar follows the HP down over time, otherwise both are set at once
        public void SetHPValue(float value, bool animated)
        {
            m_ImageHP.fillAmount = value;
            if (!animated || m_ImageHPBack.fillAmount < value)
                m_ImageHPBack.fillAmount = value;
        }

        void Update()
        {
            float target = m_ImageHP.fillAmount;
            if (m_ImageHPBack.fillAmount > target)
                m_ImageHPBack.fillAmount = Mathf.Max(target, m_ImageHPBack.fillAmount - HPBackSpeed * GameManager.m_LastDeltaTime);
        }

        public void ShakeHPBar()
        {
            if (!m_Shaking && gameObject.activeInHierarchy)
                StartCoroutine(Shake());
        }

        private IEnumerator Shake()
        {
            m_Shaking = true;
            m_ShakeOrigin = m_Transform.localPosition;
            float t = 0f;
            while (t < ShakeTime)
            {
                t += GameManager.m_LastDeltaTime;
                float power = ShakeAmplitude * (1f - t / ShakeTime);
                m_Transform.localPosition = m_ShakeOrigin + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0f);
                yield return PrefabManager.m_WaitForEndOfFrame;
            }
            m_Transform.localPosition = m_ShakeOrigin;
            m_Shaking = false;
        }

        //! a coroutine stops with the object: put the bar back where the shake took it from
        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_Shaking)
            {
                m_Transform.localPosition = m_ShakeOrigin;
                m_Shaking = false;
            }
        }

        #endregion

        #region Labels

        public void ShowExpText(int exp)
        {
            PrefabManagerUI.PrefabInfoUIWithComponent<GUIBattleLabel> info = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.ExpLabel,
                PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIBattleLabel>, null, this, m_LabelsParent) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIBattleLabel>;
            if (info != null)
            {
                PlaceLabel(info);
                if (info.m_Component != null)
                    info.m_Component.ShowExpText(exp);
            }
        }

        //! the battle label of the flag (the labels prepared by PrefabManagerUI carry the flag's name)
        public void ShowText(ActionFlags flag)
        {
            if (flag >= ActionFlags.Count)
                return;

            PrefabManagerUI.GUIPrefabs labelType = (PrefabManagerUI.GUIPrefabs)System.Enum.Parse(typeof(PrefabManagerUI.GUIPrefabs), flag.ToString());
            PrefabManagerUI.PrefabInfoUI info = PrefabManagerUI.GetInstantiatedPrefab(labelType, PrefabManagerUI.GetPrefabInfoUI, null, this, m_LabelsParent) as PrefabManagerUI.PrefabInfoUI;
            if (info != null)
                PlaceLabel(info);
        }

        private void PlaceLabel(PrefabManagerUI.PrefabInfoUI info)
        {
            info.m_Transform.SetParent(m_LabelsParent);
            info.m_Transform.localPosition = PrefabManager.Vector3Zero;
            info.m_Transform.localScale = PrefabManager.Vector3One;
        }

        #endregion

        #region Buffs

        public void BuffWasAdded(BuffBase buff)
        {
            if (m_BuffIcons.ContainsKey(buff))
                return;

            PrefabManagerUI.PrefabInfoUI info = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.OneBuff,
                PrefabManagerUI.GetPrefabInfoUI, null, this, m_BuffsParent) as PrefabManagerUI.PrefabInfoUI;
            if (info == null)
                return;

            info.m_Transform.SetParent(m_BuffsParent);
            info.m_Transform.localScale = PrefabManager.Vector3One;
            Image icon = info.m_GameObject.GetComponentInChildren<Image>();
            if (icon != null)
                icon.sprite = buff.GetIconImage();
            m_BuffIcons.Add(buff, info);
            UpdateBuff(buff);
        }

        //! shows the steps left on the buff's icon
        public void UpdateBuff(BuffBase buff)
        {
            PrefabManagerUI.PrefabInfoUI info;
            if (m_BuffIcons.TryGetValue(buff, out info))
            {
                Text steps = info.m_GameObject.GetComponentInChildren<Text>();
                if (steps != null)
                    steps.text = buff.GetStepsCount() > 0 ? buff.GetStepsCount().ToString() : string.Empty;
            }
        }

        public void BuffWasRemoved(BuffBase buff)
        {
            PrefabManagerUI.PrefabInfoUI info;
            if (m_BuffIcons.TryGetValue(buff, out info))
            {
                m_BuffIcons.Remove(buff);
                info.ReturnPrefab(this);
            }
        }

        public void ClearAllBuffs()
        {
            foreach (KeyValuePair<BuffBase, PrefabManagerUI.PrefabInfoUI> pair in m_BuffIcons)
                pair.Value.ReturnPrefab(this);
            m_BuffIcons.Clear();
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            ClearAllBuffs();
        }

        #endregion
    }
}
