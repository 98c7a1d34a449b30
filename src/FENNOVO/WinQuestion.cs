using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Shows a question with Yes and No buttons, or a message with one OK button. Texts asked for
    /// while one is shown wait in a queue.
    /// </summary>
    public class WinQuestion : GUIWindow
    {
        public Text m_Text;
        public TextButton m_BtnYes;
        public TextButton m_BtnNo;

        private class Question
        {
            public string m_Text;
            public bool m_IsMessage;
            public UnityAction m_Yes;
            public UnityAction m_No;
        }

        private Queue<Question> m_Questions = new Queue<Question>();
        private Question m_Current;

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnYes.m_OnBtnClickClbck += YesClicked;
            m_BtnNo.m_OnBtnClickClbck += NoClicked;
        }

        public void AddQuestion(string text, UnityAction yes, UnityAction no)
        {
            m_Questions.Enqueue(new Question { m_Text = text, m_Yes = yes, m_No = no });
            TryToShowNext();
        }

        public void AddMessage(string text, UnityAction ok)
        {
            m_Questions.Enqueue(new Question { m_Text = text, m_IsMessage = true, m_Yes = ok });
            TryToShowNext();
        }

        private void TryToShowNext()
        {
            if (m_Current != null || m_Questions.Count == 0)
            {
                return;
            }
            m_Current = m_Questions.Dequeue();
            m_Text.text = m_Current.m_Text;
            m_BtnNo.gameObject.SetActive(!m_Current.m_IsMessage);
            m_BtnYes.SetLocalizedText(m_Current.m_IsMessage ? "OK" : "Yes");
            m_MyManager.OpenWindow(this, PrepareType.VisAndLocked, true);
        }

        private void Answer(bool yes)
        {
            Question answered = m_Current;
            m_Current = null;
            CloseWindow();
            UnityAction callback = yes ? answered.m_Yes : answered.m_No;
            if (callback != null)
            {
                callback();
            }
            TryToShowNext();
        }

        private void YesClicked(GUIButtonBase btn)
        {
            Answer(true);
        }

        private void NoClicked(GUIButtonBase btn)
        {
            Answer(false);
        }

        public override void Localize()
        {
            base.Localize();
            m_BtnNo.SetLocalizedText("No");
        }
    }
}
