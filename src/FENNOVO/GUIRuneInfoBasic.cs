using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Main;

namespace FENNOVO
{
    public class GUIRuneInfoBasic : MonoBehaviour
    {
        public Text m_RuneName;
        public Text m_RuneLevel;
        public Text m_MainStat;
        public Text m_NextLevelStat;
        public Text m_Substats;

        [System.NonSerialized]
        public Rune m_Rune;

        public virtual void ShowRuneInfo(Rune rune, UnityAction callback, bool upgrade = false)
        {
            m_Rune = rune;
            m_RuneName.text = LocalizeHelper.GetRuneNameLocalization(rune);
            m_RuneName.color = BasicParams.GetColorFromQuality(rune.Rarity);
            UpdateInfoWhichMightChangeAfterUpgrade(upgrade);
        }

        public void UpdateInfoWhichMightChangeAfterUpgrade(bool upgrade)
        {
            m_RuneLevel.text = string.Format("{0} {1}  {2}★", LocalizeHelper.LocalizeString("Level"), m_Rune.Level, m_Rune.Grade);
            m_MainStat.text = GetStatText(m_Rune.MainStat.Characteristic, m_Rune.MainStat.Value, m_Rune.MainStat.IsPercentageCharacteristic());

            bool showNext = upgrade && m_Rune.Level < BasicParams.GetRunesInfo().GetLevelUpsInfo().GetMaxLevel();
            m_NextLevelStat.gameObject.SetActive(showNext);
            if (showNext)
            {
                m_NextLevelStat.text = "▶ " + GetValueText(m_Rune.GetNextLevelMainPropertyValue(), m_Rune.MainStat.IsPercentageCharacteristic());
            }

            System.Text.StringBuilder substats = new System.Text.StringBuilder();
            if (m_Rune.HasPrefixStat())
            {
                substats.AppendLine(GetStatText(m_Rune.PrefixStat.Characteristic, m_Rune.PrefixStat.Value, m_Rune.PrefixStat.IsPercentageCharacteristic()));
            }
            for (int i = 0; i < m_Rune.Substats.Count; i++)
            {
                Rune.RuneStat stat = m_Rune.Substats[i];
                substats.AppendLine(GetStatText(stat.Characteristic, stat.Value, stat.IsPercentageCharacteristic()));
            }
            m_Substats.text = substats.ToString();
        }

        private static string GetStatText(Rune.RuneCharacteristic characteristic, float value, bool percentage)
        {
            return string.Format("{0} {1}", LocalizeHelper.GetRuneStatLocalization(characteristic), GetValueText(value, percentage));
        }

        private static string GetValueText(float value, bool percentage)
        {
            return percentage ? value.ToString("0.#") + "%" : Mathf.RoundToInt(value).ToString();
        }
    }
}
