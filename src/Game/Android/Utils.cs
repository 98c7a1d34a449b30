/*
 * Shares text through an Android chooser limited to chosen apps plus mail clients, and reads the
 * app's internal and external file directories through raw JNI calls. It also checks Google Play
 * services status. Share hands off to _Share, which queries the package manager twice and builds
 * one SEND intent per distinct package. The storage and Play services methods each fetch the
 * current Unity activity, catch any failure, log it and return null or false.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using UnityAndroidNative.Android.Content;
using UnityAndroidNative.Android.App;
using UnityAndroidNative.Android.Content.Pm;
using UnityAndroidNative.Android.Os;
using UnityAndroidNative.Private;

namespace Game.Android
{
    public class Utils
    {
        public Utils()
        {
            
        }
        
        /// <summary>
        /// Collects SEND handlers whose package name contains any entry of apps, then every mail
        /// handler, skipping packages already collected. Each kept package gets its own SEND intent
        /// with the same subject, body and mimeType, so the chooser lists each package once.
        /// </summary>
        private static void _Share(string body, string subject, string[] apps,  string mimeType = "text/plain", string chooserTitle = "Choose application")
        {
            Intent shareIntent = new Intent("android.intent.action.SEND");
            shareIntent.SetType(mimeType)
                .PutExtra("android.intent.extra.SUBJECT", subject)
                .PutExtra("android.intent.extra.TEXT", body);

            List<Intent> targetedShareIntents = new List<Intent>();

            Activity activity = UnityAndroidNative.Private.Internal.GetCurrentActivity();
            PackageManager packageManager = activity.GetPackageManager();

            // Each ResolveInfo is one activity, so one package can appear several times in this
            // list.
            List<ResolveInfo> resInfo = packageManager.QueryIntentActivities(shareIntent, 0);
            for (int i = 0; i < resInfo.Count; i++)
            {
                ResolveInfo res = resInfo[i];
                string packageName = res.ActivityInfo.PackageName;

                for (int k = 0; k < apps.Length; k++)
                {
                    // This is a substring match, so the apps entry "chat" accepts both
                    // "com.example.chat" and "com.example.chatlite". An empty apps array selects
                    // nothing in this pass.
                    if (packageName.Contains(apps[k]))
                    {
                        bool alreadyAdded = false;
                        // A linear scan removes duplicate packages, because several activities of
                        // one package resolve separately; without it the chooser would show that
                        // package repeatedly.
                        for (int j = 0; j < targetedShareIntents.Count; j++)
                        {
                            if (string.Equals(targetedShareIntents[j].GetPackage(), packageName))
                            {
                                alreadyAdded = true;
                                break;
                            }
                        }

                        if (!alreadyAdded)
                        {
                            Intent targetedShareIntent = new Intent("android.intent.action.SEND");
                            targetedShareIntent.SetPackage(packageName)
                                .PutExtra("android.intent.extra.SUBJECT", subject)
                                .PutExtra("android.intent.extra.TEXT", body).SetType(mimeType);


                            targetedShareIntents.Add(targetedShareIntent);
                        }
                        // Stops at the first matching apps entry, so a package that matches two
                        // entries is handled once per activity.
                        break;
                    }
                }
            }
            
            // Mail clients are found by a VIEW query of type message/rfc822, separate from the
            // SEND query, so they are included whether or not apps names them.
            Intent shareIntentMail = new Intent("android.intent.action.VIEW");
            shareIntentMail.SetType("message/rfc822")
                .PutExtra("android.intent.extra.SUBJECT", subject)
                .PutExtra("android.intent.extra.TEXT", body);

            List<ResolveInfo> resInfoMail = packageManager.QueryIntentActivities(shareIntentMail, 0);
            for (int l = 0; l < resInfoMail.Count; l++)
            {
                ResolveInfo resMail = resInfoMail[l];
                string packageNameMail = resMail.ActivityInfo.PackageName;

                bool mailAlreadyAdded = false;
                for (int j = 0; j < targetedShareIntents.Count; j++)
                {
                    // Uses the same check on package names as the first pass, so a mail client
                    // already picked through apps keeps its first intent.
                    if (string.Equals(targetedShareIntents[j].GetPackage(), packageNameMail))
                    {
                        mailAlreadyAdded = true;
                        break;
                    }
                }
                
                if (!mailAlreadyAdded)
                {
                    // The added intent is a SEND of the caller's mimeType, like the first pass,
                    // not the VIEW intent used for the query.
                    Intent targetedMailShareIntent = new Intent("android.intent.action.SEND");
                    targetedMailShareIntent.SetPackage(packageNameMail)
                        .PutExtra("android.intent.extra.SUBJECT", subject)
                        .PutExtra("android.intent.extra.TEXT", body).SetType(mimeType);
                    
                    targetedShareIntents.Add(targetedMailShareIntent);
                    
                }                  
        
            }
            
            // The first collected intent becomes the chooser's target and the rest become initial
            // intents. If no package was collected, nothing is shown.
            if (targetedShareIntents.Count == 0)
                return;
            Intent chooserIntent = targetedShareIntents[0];
            targetedShareIntents.RemoveAt(0);

            
            // Copies the intents into a Parcelable array because INITIAL_INTENTS takes an array.
            // For example, three collected intents give one target and a two-element array.
            Parcelable[] parcelables = new Parcelable[targetedShareIntents.Count];
            for (int i = 0; i < targetedShareIntents.Count; i++)
            {
                parcelables[i] = targetedShareIntents[i];
            }
            
            Intent chooser = Intent.CreateChooser(chooserIntent, chooserTitle);
            chooser.PutExtra("android.intent.extra.INITIAL_INTENTS", parcelables);
            
            activity.StartActivity(chooser);
        }
        
        public static void Share(string body, string subject, string[] apps,  string mimeType = "text/plain", string chooserTitle = "Choose application")
        {            
            _Share(body, subject, apps, mimeType, chooserTitle);
        }
        
        /// <summary>
        /// Calls getFilesDir on the current activity through a ContextWrapper method ID, then calls
        /// File.getAbsolutePath on the result. Any exception during lookup or the call is logged
        /// and yields null, so callers must handle null.
        /// </summary>
        public static string GetInternalStoragePath()
        {
            try
            {
                IntPtr contextclass = UnityEngine.AndroidJNI.FindClass("android/content/ContextWrapper");
                IntPtr mid_getFilesDir = UnityEngine.AndroidJNIHelper.GetMethodID(contextclass, "getFilesDir", "()Ljava/io/File;");
                UnityEngine.AndroidJNI.DeleteLocalRef(contextclass);
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        IntPtr GPath = UnityEngine.AndroidJNI.CallObjectMethod(jo.GetRawObject(), mid_getFilesDir, new jvalue[0]);
                        IntPtr rawFile = UnityEngine.AndroidJNI.FindClass("java/io/File");
                        IntPtr mGetAbsolutePath = UnityEngine.AndroidJNIHelper.GetMethodID(rawFile, "getAbsolutePath", "()Ljava/lang/String;");
                        string gpathAbsolutePath = UnityEngine.AndroidJNI.CallStringMethod(GPath, mGetAbsolutePath, new jvalue[0]);
                        UnityEngine.AndroidJNI.DeleteLocalRef(rawFile);
                        UnityEngine.AndroidJNI.DeleteLocalRef(GPath);
                        if(gpathAbsolutePath != null)
                           return gpathAbsolutePath;

                        return null;
                    }
                }
            }catch(Exception e)
            {
                Debug.Log(e.ToString());
                return null;
            }	
        }

        /// <summary>
        /// Calls getExternalFilesDirs with a null type; Android answers with one directory per
        /// usable storage volume. Their absolute paths are returned in the same order, or null
        /// after logging if any JNI step throws.
        /// </summary>
        public static string[] GetExternalStoragePath()
        {
            try
            {
                IntPtr contextclass = UnityEngine.AndroidJNI.FindClass("android/content/ContextWrapper");
                IntPtr mid_getFilesDir = UnityEngine.AndroidJNIHelper.GetMethodID(contextclass, "getExternalFilesDirs", "(Ljava/lang/String;)[Ljava/io/File;" );
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        jvalue[] vals = new jvalue[1];
                        vals[0].l = UnityEngine.AndroidJNI.NewStringUTF(null);
                        IntPtr GPathArray = UnityEngine.AndroidJNI.CallObjectMethod(jo.GetRawObject(), mid_getFilesDir,vals);
                        // Converts the Java File array into raw references so each can be queried;
                        // result has exactly one slot per returned File.
                        IntPtr[] path = UnityEngine.AndroidJNI.FromObjectArray(GPathArray);
                        string[] result = new string[path.Length];
                        for(int i = 0; i < path.Length; i++)
                        {
                            IntPtr GPath = path[i];
                            IntPtr rawFile = UnityEngine.AndroidJNI.FindClass("java/io/File");
                            IntPtr mGetAbsolutePath = UnityEngine.AndroidJNIHelper.GetMethodID(rawFile, "getAbsolutePath", "()Ljava/lang/String;");
                            // A null Java string maps to a null slot, so callers should check each
                            // entry.
                            string gpathAbsolutePath = UnityEngine.AndroidJNI.CallStringMethod(GPath, mGetAbsolutePath, new jvalue[0]);
                            if(gpathAbsolutePath != null)
                                result[i] = gpathAbsolutePath;
                            else
                                result[i] = null;
                        }
                        return result;
                    }
                }
            }catch(Exception e)
            {
                Debug.Log(e.ToString());
                return null;
            }
			
        }
        
        /// <summary>
        /// Gets the GoogleApiAvailability singleton and asks it for a status code, using the
        /// current activity as Context. Returns true only when that code equals GMS.SUCCESS. If the
        /// class is missing or any Java call throws, the trace is logged and false is returned.
        /// </summary>
        public static bool IsPlayServicesAvailable()
        {

            try
            {
                AndroidJavaClass jGoogleApi = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
                AndroidJavaObject jGoogleApiInstance = jGoogleApi.CallStatic<AndroidJavaObject>("getInstance");

                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

                int status = jGoogleApiInstance.Call<int>("isGooglePlayServicesAvailable", jo);
                Debug.LogError("GMS: " + status);
                return status == GMS.SUCCESS;
            }
            catch (Exception e)
            {
                Debug.LogError("GMS: " + e.StackTrace);
                return false;
            }
        }
        
        /// <summary>
        /// Named status codes for the availability check; only SUCCESS is read here, so reassigning
        /// it changes what IsPlayServicesAvailable reports.
        /// </summary>
        public class GMS
        {
            public static int SERVICE_MISSING = 1;
            public static int SERVICE_VERSION_UPDATE_REQUIRED = 2;
            public static int SERVICE_DISABLED = 3;
            public static int SIGN_IN_REQUIRED = 4;
            public static int INVALID_ACCOUNT = 5;
            public static int RESOLUTION_REQUIRED = 6;
            public static int NETWORK_ERROR = 7;
            public static int INTERNAL_ERROR = 8;
            public static int SERVICE_INVALID = 9;
            public static int DEVELOPER_ERROR = 10;
            public static int LICENSE_CHECK_FAILED = 11;
            public static int SUCCESS = 0;
            public static int CANCELED = 13;
            public static int INTERRUPTED = 15;
            public static int API_UNAVAILABLE = 16;
            public static int SIGN_IN_FAILED = 17;
            public static int SERVICE_UPDATING = 18;
            public static int SERVICE_MISSING_PERMISSION = 19;
            public static int RESTRICTED_PROFILE = 20;
            public static int DRIVE_EXTERNAL_STORAGE_REQUIRED = 1500;
        }
    }
}
