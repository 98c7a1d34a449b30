using UnityEngine;
using UnityEngine.UI;
using Game.Main;

namespace FENNOVO
{
    public class GUIPlayerInfo : PrefabObjectUI
    {
        public Text m_PlayerName;
        public GUIProgressBar m_Experience;
        public GUIResources m_Gems;
        public GUIResources m_Magic;
        public GUIResources m_Energy;

        private EventManager m_EventManager;
        private bool m_TutorialBar;

        public void Init(WinMain main)
        {
            m_EventManager = main.GetEventManager();
            m_EventManager.AddPlayerWasLoadedListener(PlayerWasLoaded);
            m_EventManager.AddResourcesChangedListener(ResourcesChanged);
            m_EventManager.AddPlayerUpdateExperienceListener(ExperienceChanged);
            m_EventManager.AddPlayerLevelUpListener(PlayerLevelUp);
        }

        public void PrepareForTutorial(WinMain main)
        {
            m_TutorialBar = true;
            m_EventManager = main.GetEventManager();
            m_EventManager.AddPlayerUpdateExperienceListener(ExperienceChanged);
            m_EventManager.AddPlayerLevelUpListener(PlayerLevelUp);
            UpdateExperience(main.GetPlayerInfo());
        }

        private void PlayerWasLoaded(PlayerInfo pInfo)
        {
            m_PlayerName.text = pInfo.PlayerName;
            UpdateExperience(pInfo);
            m_Gems.SetResources(pInfo.GetResources(PlayerInfo.ResourceType.Gems));
            m_Magic.SetResources(pInfo.GetResources(PlayerInfo.ResourceType.Magic));
            m_Energy.SetResources(pInfo.GetResources(PlayerInfo.ResourceType.Energy));
        }

        private void ResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            switch (type)
            {
                case PlayerInfo.ResourceType.Gems:
                    m_Gems.SetResources(pInfo.GetResources(type));
                    break;
                case PlayerInfo.ResourceType.Magic:
                    m_Magic.SetResources(pInfo.GetResources(type));
                    break;
                case PlayerInfo.ResourceType.Energy:
                    m_Energy.SetResources(pInfo.GetResources(type));
                    break;
                case PlayerInfo.ResourceType.Experience:
                    UpdateExperience(pInfo);
                    break;
            }
        }

        private void ExperienceChanged(PlayerInfo pInfo, int deltaValue)
        {
            UpdateExperience(pInfo);
        }

        private void PlayerLevelUp(PlayerInfo pInfo, int deltaValue, int timeSec)
        {
            if (m_TutorialBar)
            {
                m_PlayerName.text = LocalizeHelper.LocalizeString("Level") + " " + pInfo.m_PlayerLevel;
            }
            UpdateExperience(pInfo);
        }

        private void UpdateExperience(PlayerInfo pInfo)
        {
            int exp = pInfo.GetResources(PlayerInfo.ResourceType.Experience);
            int needed = BasicParams.GetExperienceTheNextPlayerLevel(pInfo.m_PlayerLevel);
            m_Experience.SetProgress(needed > 0 ? (float)exp / needed : 1f);
            m_Experience.SetOneText(GUIProgressBar.TextType.Left, LocalizeHelper.LocalizeString("Level") + " " + pInfo.GetPlayerLevelForUI());
            m_Experience.SetOneText(GUIProgressBar.TextType.Right, exp + "/" + needed);
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            if (m_EventManager != null)
            {
                m_EventManager.RemovePlayerWasLoadedListener(PlayerWasLoaded);
                m_EventManager.RemoveResourcesChangedListener(ResourcesChanged);
                m_EventManager.RemovePlayerUpdateExperienceListener(ExperienceChanged);
                m_EventManager = null;
            }
            m_TutorialBar = false;
        }
    }
}
