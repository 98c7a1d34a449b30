/*
 * Server calls of the Teldetor e-mail account: registration by e-mail, authorisation by e-mail and
 * password, and the chat password of a registered login.
 */
using UnityEngine.Events;

namespace Game.Network.Teldetor
{
    public interface ITeldetorServicesManager
    {
        void Registration(string email, UnityAction<RegistrationServiceResponse> cb = null);
        void Auth(string email, string password, UnityAction<AuthServiceResponse> cb = null);
        void GetChatPassword(string login, string token, UnityAction<GetChatPasswordServiceResponse> cb = null);
    }
}
