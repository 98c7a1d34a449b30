using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Lists the levels of one type of dungeon that the player may enter; a level's button
    /// launches it.
    /// </summary>
    public class WinDungeons : GUIWindow
    {
        public Text m_Header;
        public TextButton m_LevelButton;
        public TextButton m_BtnClose;

        private List<TextButton> m_Buttons = new List<TextButton>();
        private List<DungeonsManager.DungeonLevel> m_Levels = new List<DungeonsManager.DungeonLevel>();

        protected override void InInitWindow()
        {
            base.InInitWindow();
            m_BtnClose.m_OnBtnClickClbck += CloseClicked;
            m_LevelButton.gameObject.SetActive(false);
        }

        public void ShowDungeons(DungeonsManager.DungeonType type)
        {
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                Destroy(m_Buttons[i].gameObject);
            }
            m_Buttons.Clear();
            m_Levels.Clear();

            m_Header.text = LocalizeHelper.LocalizeString(type.ToString());
            PlayerInfo pInfo = GetPlayerInfo();
            List<DungeonsManager.Dungeon> dungeons = DungeonsManager.GetAllDungeonsByType(type);
            for (int d = 0; d < dungeons.Count; d++)
            {
                if (!pInfo.IsDungeonAvailable(dungeons[d]))
                {
                    continue;
                }
                for (int f = 0; f < dungeons[d].m_DungeonDiffuculty.Count; f++)
                {
                    List<DungeonsManager.DungeonLevel> levels = dungeons[d].m_DungeonDiffuculty[f].m_Levels;
                    for (int l = 0; l < levels.Count; l++)
                    {
                        if (pInfo.IsLevelAvailable(levels[l]))
                        {
                            AddLevelButton(dungeons[d], levels[l]);
                        }
                    }
                }
            }
            m_MyManager.OpenWindow(this, PrepareType.VisAndLocked, true);
        }

        private void AddLevelButton(DungeonsManager.Dungeon dungeon, DungeonsManager.DungeonLevel level)
        {
            GameObject copy = Instantiate(m_LevelButton.gameObject, m_LevelButton.transform.parent);
            copy.SetActive(true);
            TextButton button = copy.GetComponent<TextButton>();
            button.SetText(string.Format("{0} {1}", LocalizeHelper.LocalizeKeeperName(dungeon.m_DungeonName), LocalizeHelper.GetLocalizedStageWithDifficulty(level)));
            button.m_OnBtnClickClbck += LevelClicked;
            m_Buttons.Add(button);
            m_Levels.Add(level);
        }

        private void LevelClicked(GUIButtonBase btn)
        {
            DungeonsManager.DungeonLevel level = m_Levels[m_Buttons.IndexOf(btn as TextButton)];
            IxvotraErrors error = GetGameManager().TryToLaunchDungeon(level);
            if (error != IxvotraErrors.NoError)
            {
                m_MyManager.ShowError(error);
                return;
            }
            CloseWindow();
        }

        private void CloseClicked(GUIButtonBase btn)
        {
            CloseWindow();
        }

        public override void Localize()
        {
            base.Localize();
            m_BtnClose.SetLocalizedText("Close");
        }
    }
}
