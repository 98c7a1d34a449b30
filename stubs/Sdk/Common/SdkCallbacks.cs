// Stand-in helper for the SDK stand-ins (no SDK of its own): hands an SDK callback to the main thread on a later frame, as the real SDKs answer asynchronously on Unity's thread.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace StandIns.Sdk
{
    internal static class SdkCallbacks
    {
        /// <summary>Runs the callback on the main thread from a later Engine.Tick, never inside the calling frame.</summary>
        internal static void OnLaterFrame(Action callback)
        {
            Task.Run(() => Engine.RunOnMainThread(callback));
        }
    }
}
