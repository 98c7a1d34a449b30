// Stand-in for AppsFlyer (AppsFlyer Unity SDK, global namespace): logs the set-up and the rich events the game tracks.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    private static string m_DevKey;
    private static string m_AppId;

    public static void setAppsFlyerKey(string key)
    {
        m_DevKey = key;
        Debug.Log("AppsFlyer.setAppsFlyerKey: " + key);
    }

    public static void setAppID(string appId)
    {
        m_AppId = appId;
        Debug.Log("AppsFlyer.setAppID: " + appId);
    }

    public static void init(string devKey, string callbackObject)
    {
        m_DevKey = devKey;
        Debug.Log("AppsFlyer.init: app " + m_AppId + ", key " + m_DevKey + ", callbacks to " + callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? string.Empty : string.Join(", ", eventValues.Select(kv => kv.Key + ": " + kv.Value));
        Debug.Log("AppsFlyer.trackRichEvent (" + m_AppId + "): " + eventName + " {" + values + "}");
    }
}
