/*
 * Schedules the game's local reminder notifications through a native Android notification manager
 * class reached over JNI. PrepareNotifications cancels the earlier reminders and then books new
 * ones: two daily-reward reminders, a weekly one, a full-energy one when energy is below maximum,
 * and one for the soonest upcoming login-resources event. Every reminder passes through
 * PrepareNotification into SendNotification, which converts the delay to milliseconds and turns
 * any actions into a Java list. The push-permission state is a PStatus value stored in
 * PlayerPrefs, and it moves forward on each answer to the question dialog.
 */
using FENNOVO;
using TeldeTor;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class IxvotraNotifications : MonoBehaviour
{
    /// <summary>
    /// Notification ids identify each reminder to the native side, so scheduling or cancelling with
    /// the same id targets the same reminder.
    /// </summary>
    private const int ID_NOTIF_TAKE_DAILY = 1;
    private const int ID_NOTIF_TAKE_DAILY_2 = 2;
    private const int ID_NOTIF_WEEK = 3;

    private const int ID_NOTIF_FREE_ENERGY = 4;
    private const int ID_NOTIF_FULL_ENERGY = 5;

    public const string HM_Notifications = "HM_Notifications";
    
    /// <summary>
    /// PlayerPrefs key holding the PStatus value as an int.
    /// </summary>
    private const string PushesStatus = "PushesStatus";
    private const string PushesAttempts = "PushesAttempts";

    private static int SOUND_DEF = 0;
    private static int SOUND_BOOST = 1;
    private static int SOUND_COLLECT_CRYSTALS = 2;

    private static Color NOTIF_COLOR = Color.red;

    /// <summary>
    /// Declining moves None to OfferedOnce and then to OfferedTwice, and it stops there. Accepted
    /// is only set by PushesAccepted.
    /// </summary>
    private enum PStatus
    {
        None = 0,
        OfferedOnce = 1,
        OfferedTwice = 2,
        Accepted = 3
    }

    /// <summary>
    /// Java class whose static methods do all the scheduling and cancelling.
    /// </summary>
    private static string fullClassName = "com.obbevik.hmplugins.UnityNotificationManager";

    private static string mainActivityClassName = "com.unity3d.player.UnityPlayerActivity";

    private static string actionClassName = "com.obbevik.hmplugins.NotificationAction";

    /// <summary>
    /// The app's package identifier, passed to every native scheduling call.
    /// </summary>
    private static string bundleIdentifier
    {
        get
        {
            return Application.identifier;
        }
    }

    /// <summary>
    /// Delay is in seconds and becomes milliseconds for Java, so 86400 becomes 86,400,000. The
    /// message is sent for both of the two text parameters that follow the title, and the booleans
    /// are sent as 1 or 0. A new AndroidJavaClass is created on every call.
    /// </summary>
    public static void SendNotification(int id,
        long delay,
        string title,
        string message,
        string soundName,
        Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true,
        string channel = "default",
        params Action[] actions)
    {
        Debug.LogError($"SendNotification: {id} => {fullClassName}");

        var _class = new AndroidJavaClass(fullClassName);
        var list = PopulateActions(actions);
        _class.CallStatic(
            "SetNotification",
            id,
            (long)(delay * 1000),
            bundleIdentifier,
            title,
            message,
            message,
            soundName,
            sound ? 1 : 0,
            vibrate ? 1 : 0,
            lights ? 1 : 0,
            bgColor.ToInt(),
            channel,
            list


        );
        list?.Dispose();
        _class.Dispose();
    }

    /// <summary>
    /// Same as SendNotification, except that timeout is also converted from seconds to milliseconds
    /// and the native repeating variant is called.
    /// </summary>
    public static void SendRepeatingNotification(int id,
        long delay,
        long timeout,
        string title,
        string message,
        string soundName,
        Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true,
        string channel = "default",
        params Action[] actions)
    {
        var _class = new AndroidJavaClass(fullClassName);
        var list = PopulateActions(actions);
        _class.CallStatic(
            "SetRepeatingNotification",
            id,
            (long)(delay * 1000),
            (long)(timeout * 1000),
            bundleIdentifier,
            title,
            message,
            message,
            soundName,
            sound ? 1 : 0,
            vibrate ? 1 : 0,
            lights ? 1 : 0,
            bgColor.ToInt(),
            channel,
            list
        );
        list?.Dispose();
        _class.Dispose();
    }

    public static void CancelPendingNotification(int id)
    {
        var _class = new AndroidJavaClass(fullClassName);
        _class.CallStatic("CancelPendingNotification", id);
    }

    public static void RestartAndroidGame()
    {
        var _class = new AndroidJavaClass(fullClassName);
        _class.CallStatic("restartGame");
    }

    /// <summary>
    /// Returns null when no actions are given, so the native side receives a null list rather than
    /// an empty one.
    /// </summary>
    private static AndroidJavaObject PopulateActions(params Action[] actions)
    {
        AndroidJavaObject array = null;
        if (actions.Length > 0)
        {
            array = new AndroidJavaObject("java.util.ArrayList");
            for (int i = 0; i < actions.Length; i++)
            {
                var action = actions[i];
                // Disposing releases only the C# wrapper's reference, and the Java list keeps the
                // object it was given.
                using (var actionObj = new AndroidJavaObject(actionClassName))
                {
                    actionObj.Call("setIdentifier", action.Identifier);
                    actionObj.Call("setTitle", action.Title);
                    actionObj.Call("setIcon", action.Icon);
                    actionObj.Call("setForeground", action.Foreground);
                    actionObj.Call("setGameObject", action.GameObject);
                    actionObj.Call("setHandlerMethod", action.HandlerMethod);

                    array.Call<bool>("add", actionObj);
                }
            }
        }
        return array;
    }

    public class Action
    {
        public string Identifier;
        public string Title;
        public string Icon;
        public bool Foreground = true;
        public string GameObject;
        public string HandlerMethod;

        /// <summary>
        /// With a null handler, GameObject and HandlerMethod stay null. Otherwise the native side
        /// is given the handler's GameObject name and the fixed method name "OnAction".
        /// </summary>
        public Action(string identifier, string title, MonoBehaviour handler)
        {
            Identifier = identifier;
            Title = title;

            if (handler != null)
            {
                GameObject = handler.gameObject.name;
                HandlerMethod = "OnAction";
            }
        }
    }

    /// <summary>
    /// Clears the notifications already shown, then clears the pending ones for the two daily ids,
    /// the weekly id and the energy ids.
    /// </summary>
    public static void CancelAllLocalNotifications()
    {
        var _class = new AndroidJavaClass(fullClassName);
        _class.CallStatic("ClearShowingNotifications");
        _class.CallStatic("ClearPendingNotifications", ID_NOTIF_TAKE_DAILY);
        _class.CallStatic("ClearPendingNotifications", ID_NOTIF_TAKE_DAILY_2);
        _class.CallStatic("ClearPendingNotifications", ID_NOTIF_WEEK);
        _class.CallStatic("ClearPendingNotifications", ID_NOTIF_FULL_ENERGY);
        _class.CallStatic("ClearPendingNotifications", ID_NOTIF_FREE_ENERGY);
        _class.Dispose();
    }

    /// <summary>
    /// The action text becomes the notification title and the body text becomes the message, with
    /// no sound name and a red background.
    /// </summary>
    private static void PrepareNotification(int id, int seconds, string bodyText, string actionText, params Action[] actions)
    {
        SendNotification(id, seconds, actionText, bodyText, string.Empty, NOTIF_COLOR,
            true, true, true, "default", actions);
    }

    public enum IxvotraNotificationType
    {
        TakeDailyReward,
        OneWeek,
        FreeEnergy,
        FullEnergy,
    }

    public static void SwitchNotifications(bool isOn)
    {
        PlayerPrefs.SetInt(HM_Notifications, isOn ? 1 : 0);
    }


    private static void SetUpLeagueUpdateNotification()
    {
    }

    /// <summary>
    /// Returns at once when there is no player info, so nothing is cancelled or rescheduled.
    /// </summary>
    public static void PrepareNotifications(GameManager manager)
    {
        if (manager.GetPlayerInfo() == null)
        {
            return;
        }

        // Cancelling first keeps the fixed-delay reminders from stacking up across repeated calls.
        CancelAllLocalNotifications();

        // 24 h = 86400 s, 48 h = 172800 s, and one week = 604800 s, all counted from this call.
        PrepareNotification(ID_NOTIF_TAKE_DAILY, 24 * 60 * 60, LocalizeHelper.GetLocalizedNotification(IxvotraNotificationType.TakeDailyReward), LocalizeHelper.LocalizeString("Play"));
        PrepareNotification(ID_NOTIF_TAKE_DAILY_2, 48 * 60 * 60, LocalizeHelper.GetLocalizedNotification(IxvotraNotificationType.TakeDailyReward), LocalizeHelper.LocalizeString("Play"));
        PrepareNotification(ID_NOTIF_WEEK, 7 * 24 * 60 * 60, LocalizeHelper.GetLocalizedNotification(IxvotraNotificationType.OneWeek), LocalizeHelper.LocalizeString("Play"));

        var maxEnergy = manager.GetPlayerInfo().GetMaxEnergy();
        var energy = manager.GetPlayerInfo().GetCurrentEnergy();
        // At full energy nothing is scheduled. For example, max 10, current 7 and a recover time
        // of 300 give (10-7)*300 = 900 seconds.
        if (energy < maxEnergy)
        {
            var seconds = (int) ((maxEnergy - energy) * manager.GetPlayerInfo().GetEnergyRecoverTime());
            PrepareNotification(ID_NOTIF_FULL_ENERGY, seconds, LocalizeHelper.GetLocalizedNotification(IxvotraNotificationType.FullEnergy), LocalizeHelper.LocalizeString("Play"));
        }

        var events = manager.GetGameEventsManager();
        if (events != null)
        {
            var allEvents = events.GetEvents();
            // -1 means no future event has been found yet. With starts 3600 s and 1800 s ahead,
            // minTime ends as 1800.
            var minTime = -1;
            var now = IxvotraTime.GetTimeNow();
            for (int i = 0; i < allEvents.Count; i++)
            {
                var evt = allEvents[i];
                var eventType = evt.GameEventType;
                if (eventType == Game.Events.GameEventType.OnLoginResources)
                {
                    var	_evt = (Game.Events.OnLoginResourcesEventInfo) evt;
                    var start = _evt.Timing.GetEventStartTime();
                    var timeSpan = start - now;
                    var seconds = (int)timeSpan.TotalSeconds;

                    // Events that have already started (0 seconds or less) are skipped.
                    if (seconds > 0)
                    {
                        if (minTime <= 0 || seconds < minTime)
                        {
                            minTime = seconds;
                        }
                    }
                }
            }

            if (minTime > 0)
            {
                
                // The soonest login-resources event reuses the free-energy id and text.
                PrepareNotification(ID_NOTIF_FREE_ENERGY, minTime, LocalizeHelper.GetLocalizedNotification(IxvotraNotificationType.FreeEnergy), LocalizeHelper.LocalizeString("Play"));
            }
        }

        return;
    }

    public static void InitNotifications()
    {
    }

    private static void ChangePushesState(PStatus status)
    {
        PlayerPrefs.SetInt(PushesStatus, (int)status);
    }

    private static void PushesAccepted()
    {
        ChangePushesState(PStatus.Accepted);

        InitNotifications();
    }

    private static void PushesDeclined()
    {
        // A missing key reads as 0 (None). OfferedTwice and Accepted fall through the switch
        // unchanged.
        var status = (PStatus)PlayerPrefs.GetInt(PushesStatus, 0);
        switch (status)
        {
            case PStatus.None:
                ChangePushesState(PStatus.OfferedOnce);
                break;
            case PStatus.OfferedOnce:
                ChangePushesState(PStatus.OfferedTwice);
                break;
        }
    }

    static void ShowMessage()
    {
        var man = GameManager.GetGameManager();
        var guiMan = man.GetGUIMan();
        // Yes runs PushesAccepted and no runs PushesDeclined.
        guiMan.ShowQuestion("notifications", PushesAccepted, PushesDeclined);
    }

    public static void TryToOfferNotifications()
    {
        //do nothing
    }
}
