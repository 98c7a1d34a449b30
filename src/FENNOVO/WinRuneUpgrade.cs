/*
 * Drives the rune upgrade window, which shows a rune's level and the price of the next level. The
 * player can try one upgrade or a run of up to ten, and each try plays a success or failure
 * animation. PrepareWindowToOpen must run first, since it stores the monster and rune that
 * StartPowerUp passes to PlayerInfo.UpgradeRune. Each try goes through StartPowerUp and then the
 * UpgradeRuneWithAnimation coroutine, which counts down TriesCountLeft and, after a failed chance
 * check with tries left, calls StartPowerUp again. The magic total is kept current by a
 * resources-changed listener held only while the window is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FENNOVO;
using Game.Main;

namespace FENNOVO
{
    public class WinRuneUpgrade : GUIWindow
    {
        public GUIRuneInfoBasic m_RuneInfo;
        public Text m_Header;
        public GameObject m_UpgradeObject;
        public GUIResources m_UpgradePrice;
        public Text m_UpgradeText;
        public Text m_MaxLevelText;
        public GUIResources m_MyResources;
        public TextButton m_PowerUpBtn;
        public TextButton m_PowerUpBtn10x;
        public TextButton m_PowerUpBtn10xCancel;
        public GameObject m_FailedAnim;
        public Text m_FailedAnimText;
        public GameObject m_SuccessAnim;
        public Text m_SuccessAnimText;
        public TextButton m_ChancesBtn;

        Animator m_SuccessAnimator;
        private MyMonster m_MonsterRune;
        /// <summary>
        /// Upgrade attempts left in the current run; the click handlers set it to 1 or 10, and
        /// UpgradeRuneWithAnimation lowers it by one per attempt.
        /// </summary>
        private int TriesCountLeft = 1;

        public WinRuneUpgrade()
        {
        }

        /// <summary>
        /// Refreshes the rune panel first so that PutLevelAndPriceInfo reads the new level when it
        /// picks the next price.
        /// </summary>
        void UpdateInfo()
        {
            m_RuneInfo.UpdateInfoWhichMightChangeAfterUpgrade(true);
            PutLevelAndPriceInfo();
        }        

        void PutLevelAndPriceInfo()
        {
            // At or above the configured cap, the price block is hidden and the max-level label is
            // shown; ShowMaxLevelLabel always toggles the two as a pair.
            if (m_RuneInfo.m_Rune.Level >= BasicParams.GetRunesInfo().GetLevelUpsInfo().GetMaxLevel())
            {
                ShowMaxLevelLabel(true);
            }
            else
            {
                ShowMaxLevelLabel(false);

                // The price is looked up by the rune's current level and then by its grade; only
                // the first resource of that price is displayed.
                var priceToUp = BasicParams.GetRunesInfo().GetLevelUpsInfo().GetLevelUpInfo(m_RuneInfo.m_Rune.Level).GetPrice(m_RuneInfo.m_Rune.Grade);

                m_UpgradePrice.SetResources(priceToUp.m_Resourses[0]);
            }
        }

        /// <summary>
        /// Returns false at max level without checking resources; otherwise it asks PlayerInfo
        /// whether the full price for the current level and grade can be paid.
        /// </summary>
        public bool IsResourcesEnough()
        {
            if (m_RuneInfo.m_Rune.Level >= BasicParams.GetRunesInfo().GetLevelUpsInfo().GetMaxLevel())
            {
                return false;
            }
            else
            {
                var priceToUp = BasicParams.GetRunesInfo().GetLevelUpsInfo().GetLevelUpInfo(m_RuneInfo.m_Rune.Level).GetPrice(m_RuneInfo.m_Rune.Grade);

                var err = GetPlayerInfo().IsResourcesEnough(priceToUp);

                return err == IxvotraErrors.NoError;
            }
        }

        override protected void InInitWindow()
        {
            base.InInitWindow();

            m_PowerUpBtn.m_OnBtnClickClbck += PowerUpClicked;
            m_PowerUpBtn10x.m_OnBtnClickClbck += PowerUpClicked10x;
            m_ChancesBtn.m_OnBtnClickClbck += ButtonChances;

            m_FailedAnim.SetActive(false);
            m_SuccessAnim.SetActive(false);
            m_SuccessAnimator = m_SuccessAnim.GetComponentInChildren<Animator>();
            // The success animator plays at three times its normal rate.
            m_SuccessAnimator.speed = 3;
        }

        void ButtonChances(GUIButtonBase button)
        {
            var winChances = m_MyManager.GetWindowByType(WinType.ChancesTable) as WinChancesTable;

            winChances.ShowRuneChances();
        }

        IEnumerator ShowFailAnim()
        {
            SoundManager.PlayRuneUpgradeFailed();

            m_FailedAnim.SetActive(true);
            yield return PrefabManager.Coroutine_WaitForSeconds05;
            m_FailedAnim.SetActive(false);
        }

        IEnumerator ShowSuccessAnim()
        {
            SoundManager.PlayRuneUpgradeSuccess();

            m_SuccessAnim.SetActive(true);

            m_SuccessAnimator.SetTrigger(AnimationsManager.Animation_Appear);

            yield return PrefabManager.Coroutine_WaitForSeconds05;
            m_SuccessAnim.SetActive(false);
        }

        /// <summary>
        /// UpgradeRune decides the outcome before any animation plays. A failed chance check counts
        /// as a normal outcome and goes on to the coroutine, while any other error shows a message
        /// and ends the run.
        /// </summary>
        void StartPowerUp()
        {
            var err = GetPlayerInfo().UpgradeRune(m_MonsterRune, m_RuneInfo.m_Rune);

            if (err != IxvotraErrors.NoError && err != IxvotraErrors.ChanceCheckFailed)
            {
                m_MyManager.ShowError(err);
                return;
            }

            // The result is passed in so the coroutine can pick the fail or success branch after
            // its delay.
            StartCoroutine(UpgradeRuneWithAnimation(err));
        }

        void PowerUpClicked(GUIButtonBase btn)
        {
            TriesCountLeft = 1;

            StartPowerUp();
        }

        void PowerUpClicked10x(GUIButtonBase btn)
        {
            // At most ten attempts; the run stops at the first success, because the success branch
            // never calls StartPowerUp.
            TriesCountLeft = 10;

            StartPowerUp();
        }

        void PowerUpClicked10xCancel(GUIButtonBase btn)
        {

        }

        /// <summary>
        /// Locks input with a loading lock, waits, then uses up one try. With the 10x button
        /// TriesCountLeft starts at 10, and each failed check lowers it and calls StartPowerUp
        /// again while it stays above zero. So ten failures in a row make ten UpgradeRune calls,
        /// and the last one ends with StopLoading.
        /// </summary>
        IEnumerator UpgradeRuneWithAnimation(IxvotraErrors errors)
        {
            GUIInvisibleLocker.m_Instance.InitLoading(3f);

            yield return PrefabManager.Coroutine_WaitForSeconds1;

            TriesCountLeft--;

            if (errors == IxvotraErrors.ChanceCheckFailed)
            {
                if (TriesCountLeft > 0)
                {
                    // RemoveLoadingOnly is used while more tries follow; StopLoading is called
                    // only when the run ends.
                    GUIInvisibleLocker.m_Instance.RemoveLoadingOnly();

                    // Started on the AnimationsManager instance, so the animation does not run as
                    // one of this window's own coroutines.
                    AnimationsManager.m_Instance.StartCoroutine(ShowFailAnim());

                    yield return PrefabManager.Coroutine_WaitForSeconds1;

                    // If a chained attempt returns an error other than a failed chance check,
                    // StartPowerUp shows it and the run ends there.
                    StartPowerUp();
                }
                else
                {
                    GUIInvisibleLocker.m_Instance.StopLoading();

                    AnimationsManager.m_Instance.StartCoroutine(ShowFailAnim());
                }
            }
            else
            {
                GUIInvisibleLocker.m_Instance.StopLoading();

                AnimationsManager.m_Instance.StartCoroutine(ShowSuccessAnim());

                // Only a success refreshes level and price; a failed check leaves the display
                // unchanged.
                UpdateInfo();
            }
        }

        protected override void InShow()
        {
            base.InShow();

            var evMan = GetEventManager();

            // Matched by the removal in InHide, so the listener is held only while the window is
            // visible.
            evMan.AddResourcesChangedListener(ResourcesChanged);

            // Sets the magic total when the window opens, because the listener only reports later
            // changes.
            m_MyResources.SetResources(GetPlayerInfo().GetResources(PlayerInfo.ResourceType.Magic));
        }

        protected override void InHide()
        {
            base.InHide();

            var evMan = GetEventManager();

            evMan.RemoveResourcesChangedListener(ResourcesChanged);
        }

        /// <summary>
        /// Only magic changes are shown, since magic is the resource this window displays.
        /// </summary>
        void ResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
        {
            if (type == PlayerInfo.ResourceType.Magic)
            {
                m_MyResources.SetResources(pInfo.GetResources(type));
            }
        }

        void ShowMaxLevelLabel(bool show)
        {
            m_MaxLevelText.gameObject.SetActive(show);
            m_UpgradeObject.SetActive(!show);
        }

        /// <summary>
        /// Must be called before the window is used: it stores the monster whose rune is upgraded,
        /// then fills the rune panel and the price.
        /// </summary>
        public void PrepareWindowToOpen(Game.Main.Rune rune, MyMonster monster)
        {
            m_MonsterRune = monster;
            m_RuneInfo.ShowRuneInfo(rune, null, true);
            PutLevelAndPriceInfo();
        }

        public override void Localize()
        {
            base.Localize();

            m_Header.text = LocalizeHelper.LocalizeString("RuneUpgrade");
            m_UpgradeText.text = LocalizeHelper.LocalizeString("Price");
            m_MaxLevelText.text = LocalizeHelper.LocalizeString("MaxRuneLevel");
            m_FailedAnimText.text = LocalizeHelper.LocalizeString("UpgradeFailed");
            m_SuccessAnimText.text = LocalizeHelper.LocalizeString("UpgradeSuccess");
            m_PowerUpBtn.SetLocalizedText("PowerUp");
            // The 10x label is the localized PowerUp text followed by a fixed " x10" suffix.
            m_PowerUpBtn10x.SetText(string.Format("{0} x10", LocalizeHelper.LocalizeString("PowerUp")));
            m_ChancesBtn.SetLocalizedText("Chance");
        }
    }
}
