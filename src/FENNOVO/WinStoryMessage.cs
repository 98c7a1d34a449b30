using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Shows a character's messages one by one; the Next button moves on, and after the last one
    /// the window closes and the callback of the sequence runs.
    /// </summary>
    public class WinStoryMessage : GUIWindow
    {
        public Text m_Text;
        public Text m_CharacterName;
        public Image m_CharacterIcon;
        public Sprite[] m_CharacterIcons;
        public TextButton m_BtnNext;

        private const int IconsPerCharacter = 4;

        private class StoryMessage
        {
            public string m_Key;
            public int m_IconIndex;
            public PrefabManager.CharacterName m_Unit;
        }

        private Queue<StoryMessage> m_Messages = new Queue<StoryMessage>();
        private UnityAction m_Callback;
        private bool m_Busy;

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnNext.m_OnBtnClickClbck += NextClicked;
        }

        public bool IsBusy()
        {
            return m_Busy;
        }

        public void StartMessages(string key, UnityAction callback, int iconIndex, PrefabManager.CharacterName unit)
        {
            m_Busy = true;
            m_Callback = callback;
            m_Messages.Clear();
            AddMessage(key, iconIndex, unit);
            ShowNextMessage();
            m_MyManager.OpenWindow(this, PrepareType.VisAndLocked, true);
        }

        public void AddMessage(string key, int iconIndex, PrefabManager.CharacterName unit)
        {
            m_Messages.Enqueue(new StoryMessage { m_Key = key, m_IconIndex = iconIndex, m_Unit = unit });
        }

        /// <summary>
        /// Forgets the messages still queued, as when the window was closed with all the others.
        /// </summary>
        public void DropMessages()
        {
            m_Busy = false;
            m_Callback = null;
            m_Messages.Clear();
        }

        private void ShowNextMessage()
        {
            StoryMessage message = m_Messages.Dequeue();
            SoundManager.PlayMessageSound();
            m_Text.text = LocalizeHelper.LocalizeString(message.m_Key);
            m_CharacterName.text = LocalizeHelper.LocalizeString(message.m_Unit.ToString());
            int icon = (int)message.m_Unit * IconsPerCharacter + message.m_IconIndex;
            if (icon < m_CharacterIcons.Length)
            {
                m_CharacterIcon.sprite = m_CharacterIcons[icon];
            }
        }

        private void NextClicked(GUIButtonBase btn)
        {
            if (m_Messages.Count > 0)
            {
                ShowNextMessage();
                return;
            }
            m_Busy = false;
            CloseWindow();
            UnityAction callback = m_Callback;
            m_Callback = null;
            if (callback != null)
            {
                callback();
            }
        }

        public override void Localize()
        {
            base.Localize();
            m_BtnNext.SetLocalizedText("Next");
        }
    }
}
