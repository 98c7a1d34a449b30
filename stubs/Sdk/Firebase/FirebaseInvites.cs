// Stand-in for Firebase.Invites (Firebase Unity SDK, invites): sending completes with one invitation id; a handler added to InviteNotReceived hears that the app started without an invite (from a thread-pool thread, as the SDK reports it); conversion completes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Invites
{
    public class Invite
    {
        public string TitleText { get; set; }
        public string MessageText { get; set; }
        public string CallToActionText { get; set; }
        public Uri DeepLinkUrl { get; set; }
    }

    public class SendInviteResult
    {
        internal SendInviteResult(IEnumerable<string> invitationIds)
        {
            InvitationIds = invitationIds;
        }

        public IEnumerable<string> InvitationIds { get; private set; }
    }

    public sealed class InviteReceivedEventArgs : EventArgs
    {
        public string InvitationId { get; private set; }
        public Uri DeepLink { get; private set; }
    }

    public sealed class InviteErrorReceivedEventArgs : EventArgs
    {
        public string ErrorMessage { get; private set; }
    }

    public static class FirebaseInvites
    {
        public static event EventHandler<InviteReceivedEventArgs> InviteReceived;
        public static event EventHandler<InviteErrorReceivedEventArgs> ErrorReceived;

        private static EventHandler<EventArgs> m_InviteNotReceived;

        public static event EventHandler<EventArgs> InviteNotReceived
        {
            add
            {
                m_InviteNotReceived += value;
                Task.Run(() => value(null, EventArgs.Empty));
            }
            remove
            {
                m_InviteNotReceived -= value;
            }
        }

        public static Task<SendInviteResult> SendInviteAsync(Invite invite)
        {
            string id = Guid.NewGuid().ToString("N");
            Debug.Log("FirebaseInvites.SendInviteAsync: \"" + invite.TitleText + "\" / \"" + invite.MessageText + "\" [" + invite.CallToActionText + "] " + invite.DeepLinkUrl + " => invitation " + id);
            return Task.FromResult(new SendInviteResult(new[] { id }));
        }

        public static Task ConvertInvitationAsync(string invitationId)
        {
            Debug.Log("FirebaseInvites.ConvertInvitationAsync: " + invitationId);
            return Task.CompletedTask;
        }
    }
}
