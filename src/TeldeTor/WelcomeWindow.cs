/*
 * Runs e-mail sign-in and registration as a step-by-step state. A valid e-mail is sent to the
 * player info service. Success means a new account was created, while a DuplicateRecord error
 * means the account exists, so the flow moves to the password step. The password goes to the
 * Teldetor auth service, and success shows the connecting text. Each server call raises the shared
 * loader, and the matching response handler lowers it.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Utils;
using System.Security.Cryptography;
using Game.Network;
using Game.Network.Teldetor;
using Facebook;

namespace TeldeTor
{
    public class WelcomeWindow : WinBase
    {
        public CustomInputField m_LoginInput;
        public CustomInputField m_PasswordInput;

        public Button m_LoginNextButton;
        public Button m_PasswordNextButton;
        public Button m_PasswordPrevButton;
        public Text m_WelcomeEmailPasswordText;

        public Text m_WelcomeEmailCreatedText;
        public Button m_NewAccountCreatedButton;

        public GameObject m_ConfirmationWasSentObj;

        Phase m_Phase;
        /// <summary>
        /// This is the address from the last submitted e-mail entry. The password request and the
        /// greeting texts reuse it.
        /// </summary>
        string m_Email;

        private void SetPhase(Phase phase)
        {
            m_Phase = phase;

            switch (m_Phase)
            {
                case Phase.EnterEmail:
                    m_LoginInput.gameObject.SetActive(true);
                    m_PasswordInput.gameObject.SetActive(false);

                    m_WelcomeEmailCreatedText.gameObject.SetActive(false);
                    break;
                case Phase.EnterPassword:
                    m_LoginInput.gameObject.SetActive(false);
                    m_PasswordInput.gameObject.SetActive(true);
                    m_WelcomeEmailPasswordText.text = string.Format("Greetings {0},\nPlease enter your password.", m_Email);

                    m_WelcomeEmailCreatedText.gameObject.SetActive(false);
                    break;
                case Phase.NewAccountCreated:
                    m_LoginInput.gameObject.SetActive(false);
                    m_PasswordInput.gameObject.SetActive(false);
                    m_WelcomeEmailCreatedText.text = string.Format("New account {0}\nwas Succesfully created!",m_Email);
                    m_WelcomeEmailCreatedText.gameObject.SetActive(true);
                    m_ConfirmationWasSentObj.SetActive(true);
                    break;
                case Phase.Connecting:
                    m_LoginInput.gameObject.SetActive(false);
                    m_PasswordInput.gameObject.SetActive(false);
                    m_WelcomeEmailCreatedText.text = string.Format("Welcome back {0}\nI'm conneting to the server now!", m_Email);
                    m_WelcomeEmailCreatedText.gameObject.SetActive(true);
                    m_ConfirmationWasSentObj.SetActive(false);
                    break;
            }
        }

        private void M_LoginInput_M_OnDoneClbck(CustomInputField arg0)
        {
            m_Email = arg0.text;
            // Empty input is ignored. A non-empty but invalid address shows InvalidEmail and stays
            // on the e-mail step.
            if(!string.IsNullOrEmpty(m_Email))
            {
                if(Game.Utils.EmailValidator.Validate(m_Email,true,true))
                {
                    // The loader stays up until RegistrationServiceResponse hides it, which it
                    // does before checking the error.
                    WindowsManager.GetManager().SetLoaderVisible(true);
                    GameManager.GetGameManager().GetPlayerInfo().ConnectEmail(m_Email, RegistrationServiceResponse);
                }
                else
                {
                    GameManager.GetGameManager().GetGUIMan().ShowError(IxvotraErrors.InvalidEmail);
                }
            }
        }

        private void RegistrationServiceResponse(RegistrationServiceResponse resp)
        {
            // The callback must carry a TeldetorRegistrationServiceResponse, or this cast throws
            // InvalidCastException.
            var response = (TeldetorRegistrationServiceResponse)resp;
            WindowsManager.GetManager().SetLoaderVisible(false);
            if (response.Error == IxvotraErrors.NoError)
            {
                SetPhase(Phase.NewAccountCreated);
            }
            else
            {
                // An existing address is not reported as an error: the flow asks for that
                // account's password instead.
                if (response.Error == IxvotraErrors.DuplicateRecord)
                {
                    SetPhase(Phase.EnterPassword);
                }
                else
                {
                    // For any other error, the error is shown and the step is unchanged, so the
                    // player can edit the address and resubmit.
                    GameManager.GetGameManager().GetGUIMan().ShowError(response.Error);
                }
            }
        }

        private void M_PasswordInput_M_OnDoneClbck(CustomInputField arg0)
        {
            string password = arg0.text;
            if (!string.IsNullOrEmpty(password))
            {
                WindowsManager.GetManager().SetLoaderVisible(true);
                var teldetor = GameManager.GetGameManager().GetServicesManager().GetTeldetor();
                // Uses m_Email from the e-mail step, so that step must have run first in this
                // window.
                teldetor.Auth(m_Email, password, AuthServiceResponse);
            }
        }

        private void AuthServiceResponse(AuthServiceResponse response)
        {
            WindowsManager.GetManager().SetLoaderVisible(false);
            if(response.Error != IxvotraErrors.NoError)
            {
                GameManager.GetGameManager().GetGUIMan().ShowError(response.Error);
            }
            else
            {
                // This only changes the text. The main screen is opened by
                // TeldeTorMain.OnChatJoinedRoom when a room is joined.
                SetPhase(Phase.Connecting);
            }
        }

        private void PasswordPrevBtnClicked()
        {
            // m_Email keeps its old value until the next e-mail is submitted.
            SetPhase(Phase.EnterEmail);
        }

        /// <summary>
        /// Handlers are added with +=, so Init must run only once per instance, or each submission
        /// would be handled twice.
        /// </summary>
        public override void Init(WinType type)
        {
            base.Init(type);
            SetPhase(Phase.EnterEmail);
            m_LoginInput.m_OnDoneClbck += M_LoginInput_M_OnDoneClbck;
            m_PasswordInput.m_OnDoneClbck += M_PasswordInput_M_OnDoneClbck;

            m_PasswordPrevButton.onClick.AddListener(PasswordPrevBtnClicked);
            m_LoginNextButton.onClick.AddListener(() => M_LoginInput_M_OnDoneClbck(m_LoginInput));
            m_PasswordNextButton.onClick.AddListener(() => M_PasswordInput_M_OnDoneClbck(m_PasswordInput));
        }

        /// <summary>
        /// The order of steps is EnterEmail, then either EnterPassword or NewAccountCreated;
        /// Connecting follows a successful password.
        /// </summary>
        private enum Phase
        {
            EnterEmail,
            EnterPassword,
            NewAccountCreated,
            Connecting
        }
    }
}
