/*
 * Drives a two-mode monster page: choosing a summon scroll and summoning, or choosing one main
 * monster plus up to five material monsters to power it up or evolve it. Init must run first: it
 * creates the price objects, the five material slots, the summon window reference and the level
 * listener. OpenSummonWindow or OpenEvolutionWindow then sets the player and the mode, and Show
 * toggles the canvas and the resource listener. List clicks enter through SelectMonster and
 * SelectScroll, and SetSelectedMaterial recomputes the power-up preview. The confirm buttons go
 * through a question dialog, then through PlayerInfo calls that take the collected materials.
 */
using Game.Main;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	public class EvolutionPage : MonoBehaviour, ILocalize
	{
		private enum EvolutionMode
		{
			Summon,
			Evolution
		}

		/// <summary>
		/// List button drawn as the main selection; SetSelectedButtonAfterUpdateScroll can rebind
		/// it after the list rebuilds, while m_MyMonsterSelected keeps the monster itself.
		/// </summary>
		private GUIMonsterButton m_SelectedMonster;

		/// <summary>
		/// Monster to power up or evolve; null means nothing is chosen and both action buttons are
		/// hidden.
		/// </summary>
		private MyMonster m_MyMonsterSelected;

		/// <summary>
		/// Parallel to m_MyMonsterSelectedMaterials and m_AllEvolutionSlots, with index i meaning
		/// the same material in all three; a null button marks a free index for SelectMonster.
		/// </summary>
		private GUIMonsterButton[] m_SelectedMaterials;

		/// <summary>
		/// Monsters chosen as materials, by slot index; these, not the buttons, are sent to
		/// PowerUpHero and EvolveHero.
		/// </summary>
		private MyMonster[] m_MyMonsterSelectedMaterials;

		public GUIEvolutionButton m_MainSlot;

		public RectTransform m_RTrsEvolveGroup;

		public GUIButtonWithPrice m_BtnSummon;

		public GUIButtonWithPrice m_BtnSummon10x;

		public GUIButtonWithPrice m_BtnEvolve;

		public GUIButtonWithPrice m_BtnPower;

		public GUIResources m_MyGems;

		public GUIResources m_MyMagic;

		public Text m_SummonHint;

		public Text m_EvolveHint;

		public TextButton m_ChancesButton;

		public Text m_NextLabel;

		public Text m_LevelToLevelLabel;

		public GUIStarsController m_Stars;

		public GUIProgressBar m_PowerUpExp;

		private GUIPageMonsters m_Parent;

		private const int SlotCount = 5;

		private GUIEvolutionButton[] m_AllEvolutionSlots;

		/// <summary>
		/// Reused price objects: each refresh clears and refills them, so Init must create them
		/// before any SetPrice call.
		/// </summary>
		private BasicParams.Price m_EvolvePrice;

		private BasicParams.Price m_PowerPrice;

		/// <summary>
		/// Scratch list filled just before a PowerUpHero or EvolveHero call and cleared right
		/// after, whatever the result.
		/// </summary>
		private List<MyMonster> m_MonstersAsMaterials = new List<MyMonster>();

		private GUISummonWindow m_SummonWindow;

		private Canvas m_Canvas;

		/// <summary>
		/// Tracks the visible state so the resource listener is added and removed once per real
		/// change.
		/// </summary>
		private bool m_Shown;

		private PlayerInfo m_PlayerInfo;

		private GUIScrollInfo m_SelectedScroll;

		private BasicParams.SummonClass.Summon m_SelectedSummon;

		private void SetPageActive(bool active)
		{
			m_Canvas.enabled = active;
		}

		public void Show(bool show)
		{
			// Nothing happens until OpenSummonWindow or OpenEvolutionWindow has set m_PlayerInfo,
			// or when the state is unchanged, so repeated calls cannot stack listeners.
			if (m_Shown != show && m_PlayerInfo != null)
			{
				m_Shown = show;
				SetPageActive(m_Shown);
				EventManager eventManager = m_Parent.m_Parent.GetEventManager();
				if (m_Shown)
				{
					eventManager.AddResourcesChangedListener(ResourcesChanged);
					// Counters are read at show time, because changes made while hidden reached no
					// listener.
					m_MyMagic.SetResources(m_PlayerInfo.GetResources(PlayerInfo.ResourceType.Magic));
					m_MyGems.SetResources(m_PlayerInfo.GetResources(PlayerInfo.ResourceType.Gems));
				}
				else
				{
					eventManager.RemoveResourcesChangedListener(ResourcesChanged);
				}
			}
		}

		public void ResourcesChanged(PlayerInfo.ResourceType type, PlayerInfo pInfo, int deltaValue)
		{
			// Current totals are read from pInfo instead of applying deltaValue; other resource
			// types are ignored.
			switch (type)
			{
			case PlayerInfo.ResourceType.Magic:
				m_MyMagic.SetResources(pInfo.GetResources(type));
				break;
			case PlayerInfo.ResourceType.Gems:
				m_MyGems.SetResources(pInfo.GetResources(type));
				break;
			}
		}

		private void Awake()
		{
			// Delegate.Combine appends these handlers to any already on the buttons instead of
			// replacing them.
			m_BtnSummon.m_OnBtnClickClbck = (UnityAction<GUIButtonBase>)Delegate.Combine(m_BtnSummon.m_OnBtnClickClbck, new UnityAction<GUIButtonBase>(SummonBtnClicked));
			m_BtnSummon10x.m_OnBtnClickClbck = (UnityAction<GUIButtonBase>)Delegate.Combine(m_BtnSummon10x.m_OnBtnClickClbck, new UnityAction<GUIButtonBase>(SummonBtnClicked10x));
			m_BtnEvolve.m_OnBtnClickClbck = (UnityAction<GUIButtonBase>)Delegate.Combine(m_BtnEvolve.m_OnBtnClickClbck, new UnityAction<GUIButtonBase>(EvolveBtnClicked));
			m_BtnPower.m_OnBtnClickClbck = (UnityAction<GUIButtonBase>)Delegate.Combine(m_BtnPower.m_OnBtnClickClbck, new UnityAction<GUIButtonBase>(PowerUpBtnClicked));
			m_Canvas = GetComponent<Canvas>();
		}

		public void Localize()
		{
			m_BtnSummon.SetLocalizedText("Summon");
			// The x10 label is built from the localized word plus a suffix, so it uses SetText
			// instead of SetLocalizedText.
			m_BtnSummon10x.SetText($"{LocalizeHelper.LocalizeString("Summon")} x10");
			m_BtnEvolve.SetLocalizedText("Evolve");
			m_BtnPower.SetLocalizedText("PowerUp");
			m_SummonHint.text = LocalizeHelper.LocalizeString("Summon_Hint");
			m_EvolveHint.text = LocalizeHelper.LocalizeString("Evolve_Hint");
			m_NextLabel.text = LocalizeHelper.LocalizeString("Next");
			m_PowerUpExp.SetOneText(GUIProgressBar.TextType.Left, LocalizeHelper.LocalizeString("Exp"));
		}

		public void Init(GUIPageMonsters parent)
		{
			m_EvolvePrice = new BasicParams.Price(PlayerInfo.ResourceType.Magic, 0);
			m_PowerPrice = new BasicParams.Price(PlayerInfo.ResourceType.Magic, 0);
			m_Parent = parent;
			// Slots, button array and monster array all use length 5, so one index addresses the
			// same material in each.
			m_AllEvolutionSlots = new GUIEvolutionButton[5];
			m_MainSlot.m_OnBtnClickClbck = (UnityAction<GUIButtonBase>)Delegate.Combine(m_MainSlot.m_OnBtnClickClbck, new UnityAction<GUIButtonBase>(MainSlotWasClicked));
			m_MainSlot.MakeEmptySlot();
			m_SelectedMaterials = new GUIMonsterButton[5];
			m_MyMonsterSelectedMaterials = new MyMonster[5];
			GetEvolutionSlots();
			m_SummonWindow = (m_Parent.m_Parent.m_MyManager.GetWindowByType(GUIWindow.WinType.WinSummon) as GUISummonWindow);
			// The GameObject stays active while the canvas is switched off, so the page is
			// invisible but its components and listeners still run.
			base.gameObject.SetActive(true);
			SetPageActive(active: false);
			EventManager eventManager = m_Parent.m_Parent.GetEventManager();
			eventManager.AddMyMonsterLevelChangedListener(MyMonsterLevelChanged);
		}

		private void MyMonsterLevelChanged(MyMonster monster, int deltaValue)
		{
			// The main slot is checked first and returns, so a monster can refresh only one slot
			// here.
			if (m_MyMonsterSelected == monster)
			{
				m_MainSlot.UpdateMonsterValue(monster);
				return;
			}
			for (int i = 0; i < m_AllEvolutionSlots.Length; i++)
			{
				if (m_AllEvolutionSlots[i].m_MyMonster == monster)
				{
					m_AllEvolutionSlots[i].UpdateMonsterValue(monster);
				}
			}
		}

		private void MainSlotWasClicked(GUIButtonBase btn)
		{
			ClearAnySelections();
		}

		public MyMonster GetMyMonsterSelected()
		{
			return m_MyMonsterSelected;
		}

		public void SetSelectedButtonAfterUpdateScroll(GUIMonsterButton btn)
		{
			m_SelectedMonster = btn;
			m_SelectedMonster.Select(PrefabManagerUI.GUIPrefabs.MainMonsterSelection);
		}

		public MyMonster[] GetMyMonsterSelectedMaterials()
		{
			return m_MyMonsterSelectedMaterials;
		}

		private void SetSelectedMonster(GUIMonsterButton monster)
		{
			// Buttons can be rebound when the list scrolls, so the old button is deselected only
			// if it still shows the selected monster.
			if (m_SelectedMonster != null && m_SelectedMonster.m_MyMonster == m_MyMonsterSelected)
			{
				m_SelectedMonster.Deselect();
			}
			m_SelectedMonster = monster;
			if (monster != null)
			{
				m_SelectedMonster.Select(PrefabManagerUI.GUIPrefabs.MainMonsterSelection);
				m_MyMonsterSelected = monster.m_MyMonster;
			}
			else
			{
				m_MyMonsterSelected = null;
			}
			if (m_MyMonsterSelected == null)
			{
				m_BtnEvolve.gameObject.SetActive(value: false);
				m_BtnPower.gameObject.SetActive(value: false);
			}
			else if (m_MyMonsterSelected.IsReadyForEvolution())
			{
				PrepareForEvolution();
			}
			else
			{
				m_PowerPrice.ClearPricesAmount();
				m_BtnPower.SetPrice(m_PowerPrice, m_PlayerInfo);
				m_BtnEvolve.gameObject.SetActive(value: false);
				m_BtnPower.gameObject.SetActive(value: true);
				SetAddExperienceFromPowerUp(0);
				for (int i = 0; i < m_AllEvolutionSlots.Length; i++)
				{
					if (m_AllEvolutionSlots[i] != null)
					{
						m_AllEvolutionSlots[i].DeactivateStars();
					}
				}
			}
		}

		private void PrepareForEvolution()
		{
			m_EvolvePrice.ClearPricesAmount();
			// The evolve price depends only on the main monster's grade.
			m_EvolvePrice.AddPrice(MonstersManager.GetEvolvePrice(m_MyMonsterSelected.m_Grade));
			m_BtnEvolve.SetPrice(m_EvolvePrice, m_PlayerInfo);
			m_BtnEvolve.gameObject.SetActive(value: true);
			m_BtnPower.gameObject.SetActive(value: false);
			// The star display shows the grade after evolving; its second argument is true for any
			// quality other than Common.
			m_Stars.SetStars(m_MyMonsterSelected.m_Grade + 1, m_MyMonsterSelected.m_MonsterQuality != GeneralQuality.Common);
			// If this returns 3, slots 0 to 2 show the required-star marker for the current grade
			// and slots 3 and 4 are cleared.
			int amountOfMonstersToEvolve = MonstersManager.GetAmountOfMonstersToEvolve(m_MyMonsterSelected.m_Grade);
			for (int i = 0; i < amountOfMonstersToEvolve; i++)
			{
				if (m_AllEvolutionSlots[i] != null)
				{
					m_AllEvolutionSlots[i].SetStarsRequired(m_MyMonsterSelected.m_Grade);
				}
			}
			for (int j = amountOfMonstersToEvolve; j < m_AllEvolutionSlots.Length; j++)
			{
				if (m_AllEvolutionSlots[j] != null)
				{
					m_AllEvolutionSlots[j].DeactivateStars();
				}
			}
		}

		/// <summary>
		/// Previews the level reached if exp is added to the main monster, which must not be null,
		/// by stepping through each level's experience need.
		/// </summary>
		private void SetAddExperienceFromPowerUp(int exp)
		{
			int level = m_MyMonsterSelected.m_Level;
			int experience = m_MyMonsterSelected.GetExperience() + exp;
			int maxLevel = m_MyMonsterSelected.GetMaxLevel();
			int expForTheNextLevel = MonstersManager.GetExpForTheNextLevel(m_MyMonsterSelected.m_Grade, level);
			// Example: level 5, 30 experience, exp 100, 50 needed: 130 becomes 80 at level 6; if
			// level 6 needs 60, 80 becomes 20 at level 7. The label reads "5 ▶ 7", the bar 20 over
			// level 7's need. Strict greater-than keeps an exact match at the current level with a
			// full bar.
			while (experience > expForTheNextLevel)
			{
				experience -= expForTheNextLevel;
				level++;
				expForTheNextLevel = MonstersManager.GetExpForTheNextLevel(m_MyMonsterSelected.m_Grade, level);
				// At the maximum level the leftover is set to that level's need, so the bar shows
				// full and the loop stops.
				if (level == maxLevel)
				{
					experience = expForTheNextLevel;
					break;
				}
			}
			m_LevelToLevelLabel.text = $"{LocalizeHelper.LocalizeString("Level")} {m_MyMonsterSelected.m_Level} ▶ {level}";
			m_PowerUpExp.SetProgress((float)experience / expForTheNextLevel);
		}

		private void SetSelectedMaterial(GUIMonsterButton monster, int index)
		{
			// An index outside 0 to 4 changes nothing.
			if (index >= 0 && index < m_SelectedMaterials.Length)
			{
				if (m_SelectedMaterials[index] != null && m_SelectedMaterials[index].m_MyMonster == m_MyMonsterSelectedMaterials[index])
				{
					m_SelectedMaterials[index].Deselect();
				}
				m_SelectedMaterials[index] = monster;
				if (monster != null)
				{
					m_SelectedMaterials[index].Select(PrefabManagerUI.GUIPrefabs.MaterialMonsterSelection);
					m_MyMonsterSelectedMaterials[index] = monster.m_MyMonster;
				}
				else
				{
					m_MyMonsterSelectedMaterials[index] = null;
				}
				// The power preview is rebuilt only in power-up mode, i.e. while the power button
				// is active; in evolve mode the price stays fixed by grade.
				if (m_BtnPower.gameObject.activeSelf)
				{
					m_PowerPrice.ClearPricesAmount();
					if (m_MyMonsterSelected != null)
					{
						int num = 0;
						// The price and experience are summed again over all five indexes, so the
						// result does not depend on the order of selection. Materials where
						// IsActivated is false add neither price nor experience.
						for (int i = 0; i < m_MyMonsterSelectedMaterials.Length; i++)
						{
							if (m_MyMonsterSelectedMaterials[i] != null && m_MyMonsterSelectedMaterials[i].IsActivated())
							{
								m_PowerPrice.AddPrice(MonstersManager.GetPowerUpPrice(m_MyMonsterSelected.m_Grade, m_MyMonsterSelectedMaterials[i].m_Grade));
								num += MonstersManager.GetExpForMonsterAsMaterial(m_MyMonsterSelectedMaterials[i]);
							}
						}
						SetAddExperienceFromPowerUp(num);
					}
					m_BtnPower.SetPrice(m_PowerPrice, m_PlayerInfo);
				}
			}
		}

		public void SelectMonster(GUIMonsterButton btn)
		{
			// With no main selection yet, the clicked monster becomes the main one.
			if (m_SelectedMonster == null)
			{
				SetSelectedMonster(btn);
				m_MainSlot.PutMonster(btn.m_MyMonster);
				return;
			}
			// Clicking the main monster again clears the main selection and all materials.
			if (btn != null && m_MyMonsterSelected == btn.m_MyMonster)
			{
				ClearAnySelections();
				return;
			}
			int num = -1;
			// A monster already used as a material is removed from its slot; otherwise the first
			// free index is remembered. With all five taken, the click does nothing.
			for (int i = 0; i < m_SelectedMaterials.Length; i++)
			{
				if (m_MyMonsterSelectedMaterials[i] == btn.m_MyMonster)
				{
					EvolveButtonClicked(i);
					return;
				}
				if (num < 0 && m_SelectedMaterials[i] == null)
				{
					num = i;
				}
			}
			if (num >= 0)
			{
				SetSelectedMaterial(btn, num);
				if (m_AllEvolutionSlots[num] != null)
				{
					m_AllEvolutionSlots[num].PutMonster(btn.m_MyMonster);
				}
			}
		}

		private void EvolveButtonWasClicked(GUIButtonBase btn)
		{
			// Maps a slot click back to its index by comparing references.
			for (int i = 0; i < m_AllEvolutionSlots.Length; i++)
			{
				if (m_AllEvolutionSlots[i] == btn)
				{
					EvolveButtonClicked(i);
					break;
				}
			}
		}

		private void EvolveButtonClicked(int index)
		{
			// Stars are dropped unless the main monster is ready for evolution, so required-star
			// hints stay on emptied evolve slots.
			m_AllEvolutionSlots[index].MakeEmptySlot(m_MyMonsterSelected == null || !m_MyMonsterSelected.IsReadyForEvolution());
			// Passing null deselects the button and recomputes the power preview.
			SetSelectedMaterial(null, index);
		}

		public BasicParams.SummonClass.Summon GetSummonSelected()
		{
			return m_SelectedSummon;
		}

		private void SetSelectedScroll(GUIScrollInfo scroll)
		{
			// Unlike the monster path, the previous scroll is always deselected.
			if (m_SelectedScroll != null)
			{
				m_SelectedScroll.Deselect();
			}
			m_SelectedScroll = scroll;
			if (scroll != null)
			{
				m_SelectedScroll.Select(PrefabManagerUI.GUIPrefabs.MainMonsterSelection);
				m_SelectedSummon = scroll.m_Summon;
				return;
			}
			// Clearing the scroll sets the summon price to zero and hides the x10 button.
			m_SelectedSummon = null;
			m_BtnSummon.SetPrice(BasicParams.Price.ZeroPrice);
			m_BtnSummon10x.gameObject.SetActive(value: false);
		}

		public void SelectScroll(GUIButtonBase btn)
		{
			// Reselecting the current scroll only logs and changes no state.
			if (m_SelectedScroll != btn)
			{
				SetSelectedScroll(btn as GUIScrollInfo);
				m_MainSlot.PutSummon(m_SelectedScroll.m_Summon);
				// The x10 option exists only for summons whose minimum grade is below 3, priced
				// with a multiplier of 10.
				if (m_SelectedScroll.m_Summon.GetMinGrade() < 3)
				{
					m_BtnSummon10x.gameObject.SetActive(value: true);
					m_BtnSummon10x.SetPrice(m_SelectedScroll.m_Summon.m_Price, m_PlayerInfo, 10);
				}
				else
				{
					m_BtnSummon10x.gameObject.SetActive(value: false);
				}
				m_BtnSummon.SetPrice(m_SelectedScroll.m_Summon.m_Price, m_PlayerInfo);
			}
			else
			{
				Debug.Log("same scroll");
			}
		}

		private void SummonBtnClicked(GUIButtonBase button)
		{
			if (m_SelectedScroll != null)
			{
				// PrepareForSummon and SummonWasMade bracket the call even when an error comes
				// back; any nonzero code is shown.
				m_SummonWindow.PrepareForSummon();
				IxvotraErrors ixvotraErrors = m_PlayerInfo.SummonHero(m_SelectedScroll.m_Summon, 1);
				if (ixvotraErrors != 0)
				{
					m_Parent.m_Parent.m_MyManager.ShowError(ixvotraErrors);
				}
				m_SummonWindow.SummonWasMade();
			}
			else
			{
				// With no scroll chosen, a localized hint is shown and no summon is attempted.
				m_Parent.m_Parent.m_MyManager.ShowLocalizedMessage("SelectSummon");
			}
		}

		private void SummonBtnClicked10x(GUIButtonBase button)
		{
			if (m_SelectedScroll != null)
			{
				m_SummonWindow.PrepareForSummon();
				// Same sequence as the single summon, with a count of 10.
				IxvotraErrors ixvotraErrors = m_PlayerInfo.SummonHero(m_SelectedScroll.m_Summon, 10);
				if (ixvotraErrors != 0)
				{
					m_Parent.m_Parent.m_MyManager.ShowError(ixvotraErrors);
				}
				m_SummonWindow.SummonWasMade();
			}
			else
			{
				m_Parent.m_Parent.m_MyManager.ShowLocalizedMessage("SelectSummon");
			}
		}

		private void PowerUpConfirmed()
		{
			// Only filled indexes are sent, so gaps between chosen materials do not matter.
			for (int i = 0; i < m_MyMonsterSelectedMaterials.Length; i++)
			{
				if (m_MyMonsterSelectedMaterials[i] != null)
				{
					m_MonstersAsMaterials.Add(m_MyMonsterSelectedMaterials[i]);
				}
			}
			IxvotraErrors ixvotraErrors = m_PlayerInfo.PowerUpHero(m_MyMonsterSelected, m_MonstersAsMaterials);
			if (ixvotraErrors != 0)
			{
				m_Parent.m_Parent.m_MyManager.ShowError(ixvotraErrors);
			}
			else
			{
				// On success only the materials are cleared and the main monster stays chosen for
				// another round.
				ClearSelectedMaterials();
			}
			m_MonstersAsMaterials.Clear();
			// After a power-up brings the monster to evolution readiness, the page switches
			// straight into evolve mode.
			if (m_MyMonsterSelected.IsReadyForEvolution())
			{
				PrepareForEvolution();
			}
		}

		private void ButtonChances(GUIButtonBase button)
		{
			WinChancesTable winChancesTable = m_Parent.m_Parent.m_MyManager.GetWindowByType(GUIWindow.WinType.ChancesTable) as WinChancesTable;
			winChancesTable.ShowGradeChances(m_SelectedSummon as BasicParams.SummonClass.ScrollSummon);
		}

		private void PowerUpBtnClicked(GUIButtonBase button)
		{
			if (m_SelectedMonster != null)
			{
				// Power-up shares the "EvolveConfirmation" question key with evolve; the work runs
				// only from the dialog callback.
				m_Parent.m_Parent.m_MyManager.ShowQuestion("EvolveConfirmation", delegate
				{
					PowerUpConfirmed();
				});
			}
			else
			{
				m_Parent.m_Parent.m_MyManager.ShowLocalizedMessage("SelectMonster");
			}
		}

		private void EvolveConfirmed()
		{
			for (int i = 0; i < m_MyMonsterSelectedMaterials.Length; i++)
			{
				if (m_MyMonsterSelectedMaterials[i] != null)
				{
					m_MonstersAsMaterials.Add(m_MyMonsterSelectedMaterials[i]);
				}
			}
			IxvotraErrors ixvotraErrors = m_PlayerInfo.EvolveHero(m_MyMonsterSelected, m_MonstersAsMaterials);
			if (ixvotraErrors != 0)
			{
				// A wrong-grade result gets a message formatted with the main monster's grade;
				// other nonzero codes use the generic error display.
				if (ixvotraErrors == IxvotraErrors.WrongGradeOfMonster)
				{
					m_Parent.m_Parent.m_MyManager.ShowMessage(string.Format(LocalizeHelper.LocalizeString("WrongGrade"), m_MyMonsterSelected.m_Grade));
				}
				else
				{
					m_Parent.m_Parent.m_MyManager.ShowError(ixvotraErrors);
				}
			}
			else
			{
				// A successful evolution clears the main monster, the scroll and the materials.
				ClearAnySelections();
			}
			m_MonstersAsMaterials.Clear();
		}

		private void EvolveBtnClicked(GUIButtonBase button)
		{
			if (m_SelectedMonster != null)
			{
				m_Parent.m_Parent.m_MyManager.ShowQuestion("EvolveConfirmation", delegate
				{
					EvolveConfirmed();
				});
			}
			else
			{
				m_Parent.m_Parent.m_MyManager.ShowLocalizedMessage("SelectMonster");
			}
		}

		public void ClearAnySelections(bool clear = true)
		{
			// With clear set to false only the materials are reset, and the main monster and
			// scroll are kept.
			if (clear)
			{
				SetSelectedMonster(null);
				SetSelectedScroll(null);
				m_MainSlot.MakeEmptySlot(dropStars: true);
			}
			ClearSelectedMaterials();
		}

		/// <summary>
		/// SetSelectedMaterial(null, i) is used so each button is deselected and the price is
		/// rebuilt; the slots are then emptied with their stars dropped.
		/// </summary>
		private void ClearSelectedMaterials()
		{
			for (int i = 0; i < m_SelectedMaterials.Length; i++)
			{
				SetSelectedMaterial(null, i);
			}
			for (int j = 0; j < m_AllEvolutionSlots.Length; j++)
			{
				if (m_AllEvolutionSlots[j] != null)
				{
					m_AllEvolutionSlots[j].MakeEmptySlot();
				}
			}
		}

		private void SetSummon(bool active)
		{
			// A true argument means summon mode: the evolve and power buttons are hidden and the
			// summon button and hint are shown.
			m_BtnEvolve.Hide(active);
			m_BtnPower.Hide(active);
			m_BtnSummon.Hide(!active);
			// Entering summon mode does not show the x10 button; SelectScroll decides that per
			// scroll.
			if (!active)
			{
				m_BtnSummon10x.Hide(p_hide: true);
			}
			m_SummonHint.gameObject.SetActive(active);
			m_EvolveHint.gameObject.SetActive(!active);
		}

		public void OpenSummonWindow(PlayerInfo pInfo)
		{
			m_PlayerInfo = pInfo;
			// Hiding the evolve group also hides the five material slots, which are created under
			// it.
			m_RTrsEvolveGroup.gameObject.SetActive(value: false);
			SetSelectedScroll(null);
			m_MainSlot.MakeEmptySlot();
			SetSummon(active: true);
		}

		public void OpenEvolutionWindow(PlayerInfo pInfo)
		{
			m_PlayerInfo = pInfo;
			m_RTrsEvolveGroup.gameObject.SetActive(value: true);
			// Clears the main monster, which hides the evolve and power buttons until a monster is
			// picked.
			SetSelectedMonster(null);
			m_MainSlot.MakeEmptySlot();
			SetSummon(active: false);
		}

		private void GetEvolutionSlots()
		{
			// Each of the five slots is an EvolveButton prefab placed under m_RTrsEvolveGroup; it
			// starts empty and sends its clicks to EvolveButtonWasClicked.
			for (int i = 0; i < 5; i++)
			{
				PrefabManagerUI.PrefabInfoUIWithComponent<GUIEvolutionButton> prefabInfoUIWithComponent = PrefabManagerUI.GetInstantiatedPrefab(PrefabManagerUI.GUIPrefabs.EvolveButton, PrefabManagerUI.GetPrefabInfoUIWithComponent<GUIEvolutionButton>, null, this, m_RTrsEvolveGroup) as PrefabManagerUI.PrefabInfoUIWithComponent<GUIEvolutionButton>;
				m_AllEvolutionSlots[i] = prefabInfoUIWithComponent.m_Component;
				m_AllEvolutionSlots[i].MakeEmptySlot();
				m_AllEvolutionSlots[i].m_OnBtnClickClbck = (UnityAction<GUIButtonBase>)Delegate.Combine(m_AllEvolutionSlots[i].m_OnBtnClickClbck, new UnityAction<GUIButtonBase>(EvolveButtonWasClicked));
			}
		}

		private void TryReturnEvolutionSlots()
		{
			// Returns each slot to PrefabManagerUI and nulls the entry, which is why the other
			// slot loops check for null.
			for (int i = 0; i < m_AllEvolutionSlots.Length; i++)
			{
				if (m_AllEvolutionSlots[i] != null)
				{
					m_AllEvolutionSlots[i].ReturnPrefab(this);
					m_AllEvolutionSlots[i] = null;
				}
			}
		}
	}
}
