using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class WinMatchOver : GUIWindow
    {
        public enum MatchResult
        {
            Victory,
            Defeat
        }

        public enum StoryCompleteResult
        {
            NewPlanet,
            NewDifficulty
        }

        public Text m_Header;
        public Text m_LevelName;
        public Text m_Drop;
        public Text m_StoryMessage;
        public TextButton m_BtnReplay;
        public TextButton m_BtnNext;
        public TextButton m_BtnBack;

        private const float ShortMatchOverTime = 2f;

        private float m_ShortTimeLeft;

        private bool m_NewPlanet;

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnReplay.m_OnBtnClickClbck += ReplayClicked;
            m_BtnNext.m_OnBtnClickClbck += NextClicked;
            m_BtnBack.m_OnBtnClickClbck += BackClicked;
        }

        private void PrepareWindow(MatchResult result, string levelName, bool replay, bool next, bool back)
        {
            m_ShortTimeLeft = 0f;
            m_Header.text = LocalizeHelper.LocalizeString(result.ToString());
            m_LevelName.text = levelName;
            m_Drop.text = string.Empty;
            m_StoryMessage.gameObject.SetActive(false);
            m_BtnReplay.gameObject.SetActive(replay);
            m_BtnNext.gameObject.SetActive(next);
            m_BtnBack.gameObject.SetActive(back);
            m_MyManager.OpenWindow(this, PrepareType.VisAndLocked, true);
        }

        public void ShowMatchOver(MatchResult result, DungeonsManager.DungeonLevel.LevelDrop drop, DungeonsManager.DungeonLevel level)
        {
            bool next = result == MatchResult.Victory && level.GetNextLevel() != null;
            PrepareWindow(result, LocalizeHelper.GetLocalizedStageWithDifficulty(level), true, next, true);
            PutDrop(drop);
        }

        public void ShowArenaOver(MatchResult result, DungeonsManager.DungeonLevel.LevelDrop drop)
        {
            PrepareWindow(result, LocalizeHelper.LocalizeString("Arena"), false, false, true);
            PutDrop(drop);
        }

        public void ShowMatchOverEvee(MatchResult result, DungeonsManager.DungeonLevel level, int playerLevel)
        {
            PrepareWindow(result, LocalizeHelper.LocalizeString(level.m_DungeonDifficulty.m_Dungeon.m_DungeonName), false, false, true);
            m_Drop.text = string.Format("{0} {1}", LocalizeHelper.LocalizeString("Level"), playerLevel);
        }

        public void SetStoryMatchOverMessage(StoryCompleteResult result)
        {
            m_StoryMessage.gameObject.SetActive(true);
            m_StoryMessage.text = LocalizeHelper.LocalizeString(result.ToString());
            m_NewPlanet |= result == StoryCompleteResult.NewPlanet;
        }

        public void MakeShortMatchOver(UnityAction callback)
        {
            PrepareWindow(MatchResult.Victory, string.Empty, false, false, false);
            AddCloseCallback(callback);
            m_ShortTimeLeft = ShortMatchOverTime;
        }

        private void PutDrop(DungeonsManager.DungeonLevel.LevelDrop drop)
        {
            if (drop == null)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < drop.m_Resources.Length; i++)
            {
                if (drop.m_Resources[i] > 0)
                {
                    text.AppendFormat("{0} x{1}\n", LocalizeHelper.LocalizeResources((PlayerInfo.ResourceType)i), drop.m_Resources[i]);
                }
            }
            if (drop.m_MyMonster != null)
            {
                text.AppendFormat("{0} {1}★\n", LocalizeHelper.GetLocalizedMonsterName(drop.m_MyMonster.m_Monster), drop.m_MyMonster.m_Grade);
            }
            if (drop.m_Rune != null)
            {
                text.AppendFormat("{0}\n", LocalizeHelper.GetRuneNameLocalization(drop.m_Rune));
            }
            m_Drop.text = text.ToString();
        }

        protected override void InUpdateObject(float deltaTime)
        {
            base.InUpdateObject(deltaTime);
            if (m_ShortTimeLeft > 0f)
            {
                m_ShortTimeLeft -= deltaTime;
                if (m_ShortTimeLeft <= 0f)
                {
                    CloseWindow();
                }
            }
        }

        // The window closes once the game takes the button; a refusal shows over it.
        private bool ButtonResult(IxvotraErrors error)
        {
            if (error != IxvotraErrors.NoError)
            {
                m_MyManager.ShowError(error);
                return false;
            }
            CloseWindow();
            return true;
        }

        private void ReplayClicked(GUIButtonBase btn)
        {
            ButtonResult(GetGameManager().ReplayBoss());
        }

        private void NextClicked(GUIButtonBase btn)
        {
            ButtonResult(GetGameManager().NextBoss());
        }

        // Back from a match over that opened a new planet, the new planet is announced and the world travels there.
        private void BackClicked(GUIButtonBase btn)
        {
            if (ButtonResult(GetGameManager().GoBack()) && m_NewPlanet)
            {
                m_NewPlanet = false;
                m_MyManager.ShowNewStory(DungeonsManager.GetDungeonByNumber(DungeonsManager.DungeonType.Story, GetPlayerInfo().GetPlayerPlanet()), GetGameManager().TravelToNewPlanetWithAnimation);
            }
        }

        public override void Localize()
        {
            base.Localize();
            m_BtnReplay.SetLocalizedText("Replay");
            m_BtnNext.SetLocalizedText("Next");
            m_BtnBack.SetLocalizedText("Back");
        }
    }
}
