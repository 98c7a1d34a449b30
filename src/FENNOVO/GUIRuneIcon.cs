using Game.Main;

namespace FENNOVO
{
    /// <summary>
    /// A rune of the hero bar's runes tab (pooled RuneIcon): one of the selected monster's slots or a rune in storage.
    /// </summary>
    public class GUIRuneIcon : TextButton
    {
        [System.NonSerialized]
        public Rune m_Rune;

        public void SetRune(Rune rune, int slot)
        {
            m_Rune = rune;
            SetText(rune == null ? slot.ToString() : string.Format("{0} +{1}", LocalizeHelper.GetRuneNameLocalization(rune), rune.Level));
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            m_Rune = null;
        }
    }
}
