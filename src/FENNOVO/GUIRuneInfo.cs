/*
 * Rune detail panel offering engrave, power-up, sell and take-off actions plus a drop view with
 * sell and take buttons. Init binds the owning rune window and hides the panel; ShowRuneInfo shows
 * a rune with an optional close callback; each action asks for confirmation through the parent's
 * manager, calls the player's rune methods, and on success closes via ExitClicked, which hides the
 * panel, fires the callback once and tells the parent.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Main;

namespace FENNOVO
{
	public class GUIRuneInfo : GUIRuneInfoBasic {

		public TextButton m_ExitBtn;
		public Text m_Quality;

		public GUIButtonWithPrice m_BtnDropSell;
		public TextButton m_BtnDropTake;

		public TextButton m_BtnEngrave;
		public TextButton m_BtnPowerUp;
		public TextButton m_BtnSell;
		public TextButton m_TakeOff;

		public GameObject m_Drop;
		public GameObject m_Info;

		[System.NonSerialized]
		public bool m_Shown;

		[System.NonSerialized]
		public RectTransform m_RectTransform;

		/// <summary>
		/// Set only by Init, which must run before any button is pressed.
		/// </summary>
		WinRunes m_Parent;

		/// <summary>
		/// Invoked and cleared by Hide, so it fires at most once per ShowRuneInfo.
		/// </summary>
		UnityEngine.Events.UnityAction m_CloseCallback;

		/// <summary>
		/// True after ShowSell(false), meaning the rune is engraved on the selected monster;
		/// power-up then receives that monster.
		/// </summary>
		bool m_EngravedRune;

		void Awake()
		{
			m_RectTransform = transform as RectTransform;

			m_ExitBtn.m_OnBtnClickClbck += ExitClicked;
			m_BtnEngrave.m_OnBtnClickClbck += EngraveClicked;
			m_BtnPowerUp.m_OnBtnClickClbck += PowerUpClicked;
			m_BtnSell.m_OnBtnClickClbck += SellClicked;
			m_TakeOff.m_OnBtnClickClbck += TakeOffClicked;
			// Take in the drop view simply closes the panel.
			m_BtnDropTake.m_OnBtnClickClbck += ExitClicked;
			// Selling from the drop view skips the confirmation question.
			m_BtnDropSell.m_OnBtnClickClbck += SellDropClicked;
		}

		public void ExitClicked(GUIButtonBase btn)
		{
			Hide();
			m_Parent.RuneInfoWasClosed(this);
		}

		public void Hide()
		{
			m_Shown = false;
			gameObject.SetActive(false);

			if(m_CloseCallback != null)
			{
				m_CloseCallback();
				m_CloseCallback = null;
			}
		}

		public void Init(WinRunes parent)
		{
			m_Parent = parent;

			Hide();
		}

		/// <summary>
		/// Reached only after the second confirmation, so it puts the rune on without re-checking
		/// CanPutOnRune.
		/// </summary>
		void EngraveConfirmed2()
		{
			MyMonster mon = m_Parent.m_HeroBar.GetMyMonsterSelected();

			if(mon != null)
			{
				mon.GetPlayerInfo().PutOnRune(m_Rune,mon);
				ExitClicked(null);
			}
			else
			{
				Debug.LogError("Selected Monster is NULL");
			}
		}

		public void ShowSell(bool active)
		{
			m_EngravedRune = !active;
			m_BtnEngrave.gameObject.SetActive(active);
			m_BtnSell.gameObject.SetActive(active);
			m_TakeOff.gameObject.SetActive(!active);
		}

		void EngraveConfirmed()
		{
			MyMonster mon = m_Parent.m_HeroBar.GetMyMonsterSelected();

			if(mon != null)
			{
				IxvotraErrors error = mon.CanPutOnRune(m_Rune);

				// A rune already in that slot gets a second question leading to EngraveConfirmed2;
				// any other error is shown and the panel stays open.
				if(error != IxvotraErrors.NoError)
				{
					if(error == IxvotraErrors.AlreadyHasRuneInThisSlot)
					{
						m_Parent.m_MyManager.ShowQuestion("EngraveConfirm2",EngraveConfirmed2);
					}
					else
					{
						m_Parent.m_MyManager.ShowError(error);
					}
				}
				else
				{
					mon.GetPlayerInfo().PutOnRune(m_Rune,mon);
					ExitClicked(null);
				}
			}
			else
			{
				Debug.LogError("Selected Monster is NULL");
			}
		}

		void PowerUpClicked(GUIButtonBase btn)
		{
			WinRuneUpgrade win = m_Parent.m_MyManager.GetWindowByType(GUIWindow.WinType.RuneUpgrade) as WinRuneUpgrade;
			win.PrepareWindowToOpen(m_Rune,m_EngravedRune?m_Parent.m_HeroBar.GetMyMonsterSelected():null);
			m_Parent.m_MyManager.OpenWindow(win);
		}

		void EngraveClicked(GUIButtonBase btn)
		{
			m_Parent.m_MyManager.ShowQuestion("EngraveConfirm",EngraveConfirmed);
		}

		void SellConfirmed()
		{
			m_Parent.GetPlayerInfo().SellRune(m_Rune);
			ExitClicked(null);
		}

		void TakeOffConfirmed()
		{
			// The selected monster is read again at confirmation time, not kept from
			// TakeOffClicked.
			IxvotraErrors error = m_Parent.GetPlayerInfo().TakeOffRune(m_Rune,m_Parent.m_HeroBar.GetMyMonsterSelected());

			if(error != IxvotraErrors.NoError)
			{
				m_Parent.m_MyManager.ShowError(error);
			}
			else
			{
				ExitClicked(null);
			}
		}

		void TakeOffClicked(GUIButtonBase btn)
		{
			MyMonster mon = m_Parent.m_HeroBar.GetMyMonsterSelected();
			
			if(mon != null)
			{
				// The take-off cost depends on rune grade; with no price for the grade the click
				// is logged and ignored.
				BasicParams.Price price = BasicParams.GetRunesInfo().GetTakeOffPrice(m_Rune.Grade);
				
				if(price == null)
				{
					Debug.LogError("TakeOffClicked: no price for rune with grade " + m_Rune.Grade);
					return;
				}
				
				// Only the first resource amount of the price is shown, labelled as magic.
				string question = string.Format(LocalizeHelper.LocalizeString("TakeOffConfirm"),price.m_Resourses[0].m_Amount,LocalizeHelper.LocalizeResources(PlayerInfo.ResourceType.Magic));
				
				m_Parent.m_MyManager.ShowQuestionAlreadyLocalized(question,TakeOffConfirmed);
			}
			else
			{
				Debug.LogError("Selected Monster is NULL");
			}	
		}

		void SellDropClicked(GUIButtonBase btn)
		{
			SellConfirmed();
		}

		void SellClicked(GUIButtonBase btn)
		{
			// The selling price is shown labelled as magic.
			string question = string.Format(LocalizeHelper.LocalizeString("SellConfirm"),m_Rune.GetSellingPrice(),LocalizeHelper.LocalizeResources(PlayerInfo.ResourceType.Magic));
			
			m_Parent.m_MyManager.ShowQuestionAlreadyLocalized(question,SellConfirmed);
		}

		public void Localize()
		{
			m_BtnDropSell.m_Header.text = LocalizeHelper.LocalizeString("Sell");
			m_BtnDropTake.m_Header.text = LocalizeHelper.LocalizeString("Take");

			m_BtnEngrave.m_Header.text = LocalizeHelper.LocalizeString("Engrave");
			m_BtnPowerUp.m_Header.text = LocalizeHelper.LocalizeString("PowerUp");
			m_BtnSell.m_Header.text = LocalizeHelper.LocalizeString("Sell");
			m_TakeOff.m_Header.text = LocalizeHelper.LocalizeString("TakeOff");
		}

		public override void ShowRuneInfo (Rune rune,UnityEngine.Events.UnityAction callback,bool upgrade = false)
		{
			base.ShowRuneInfo (rune,callback,upgrade);

			m_CloseCallback = callback;

			m_Shown = true;
			gameObject.SetActive(true);

			// Quality text and color both come from the rune's rarity.
			m_Quality.text = LocalizeHelper.GetQualityLocalization(rune.Rarity);
			m_Quality.color = BasicParams.GetColorFromQuality(rune.Rarity);
		}
	}
}
