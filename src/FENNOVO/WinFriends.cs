using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Game.Network.HeroMasters;
using Game.Scripts.Models;

namespace FENNOVO
{
    /// <summary>
    /// Inviting friends: sharing the referral link, the referral steps from the server with their
    /// rewards, and redeeming a completed step.
    /// </summary>
    public class WinFriends : GUIWindow
    {
        public Text m_Header;
        public TextButton m_BtnShare;
        public TextButton m_StepButton;

        private List<TextButton> m_Buttons = new List<TextButton>();
        private ReferralsInfo m_Info;

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnShare.m_OnBtnClickClbck += ShareClicked;
            m_StepButton.gameObject.SetActive(false);
            for (int i = 0; i < BasicParams.GetReferralsInfo().GetStepsCount(); i++)
            {
                GameObject copy = Instantiate(m_StepButton.gameObject, m_StepButton.transform.parent);
                TextButton button = copy.GetComponent<TextButton>();
                button.m_OnBtnClickClbck += StepClicked;
                m_Buttons.Add(button);
            }
        }

        protected override void InShow()
        {
            base.InShow();
            ShowSteps(false);
            GetGameManager().GetSocialManager().GetReferralsInfo(ReferralsInfoReceived);
        }

        private void ReferralsInfoReceived(ReferralsInfoServiceResponse response)
        {
            if (response.Error != IxvotraErrors.NoError)
            {
                m_MyManager.ShowError(response.Error);
                return;
            }
            m_Info = response.Info;
            ShowSteps(true);
        }

        private void ShowSteps(bool show)
        {
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                m_Buttons[i].gameObject.SetActive(show);
                if (show)
                {
                    int step = i + 1;
                    BasicParams.ReferralsInfo.StepInfo stepInfo = BasicParams.GetReferralsInfo().GetStepInfo(step);
                    StringBuilder reward = new StringBuilder();
                    foreach (BasicParams.Price.OneResource resource in stepInfo.Reward)
                    {
                        reward.AppendFormat(" {0} {1}", resource.m_Amount, LocalizeHelper.LocalizeResources(resource.m_Type));
                    }
                    m_Buttons[i].SetText(string.Format(LocalizeHelper.LocalizeString("ReferralStep"), stepInfo.Count, stepInfo.Level, reward, m_Info.GetStepInfo(step).GetProgress(ReferralsInfo.StepStatus.Completed)));
                }
            }
        }

        private void ShareClicked(GUIButtonBase btn)
        {
            GetGameManager().GetSocialManager().ShareReferralLink();
        }

        private void StepClicked(GUIButtonBase btn)
        {
            GetGameManager().GetSocialManager().RedeemReferralReward(m_Buttons.IndexOf(btn as TextButton) + 1, RewardRedeemed);
        }

        private void RewardRedeemed(RedeemReferralRewardServiceResponse response)
        {
            if (response.Error != IxvotraErrors.NoError)
            {
                m_MyManager.ShowError(response.Error);
                return;
            }
            ShowSteps(true);
        }

        public override void Localize()
        {
            base.Localize();
            m_Header.text = LocalizeHelper.LocalizeString("Friends");
            m_BtnShare.SetLocalizedText("ShareLink");
        }
    }
}
