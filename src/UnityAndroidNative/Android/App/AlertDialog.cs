/*
 * Wraps a Java AlertDialog through the base object's JNI call helpers. Each setter returns the
 * same instance so that calls can be chained. Builder is built from a Context and either creates
 * the dialog or shows it.
 */
using System;
using JetBrains.Annotations;
using UnityAndroidNative.Android.Content;
using UnityAndroidNative.Java.Lang;

namespace UnityAndroidNative.Android.App
{
    public class AlertDialog : Dialog
    {
        public AlertDialog(IntPtr obj) : base(obj) {}
        
        public AlertDialog SetMessage(string message)
        {
            CallVoid("setMessage", message);
            return this;
        }
        
        /// <summary>
        /// whichButton is expected to be one of Dialog's BUTTON_* constants (-1, -2 or -3). The
        /// listener is what receives the click.
        /// </summary>
        public AlertDialog SetButton(int whichButton, string text, OnClickListener listener)
        {
            CallVoid("setButton", whichButton, text, listener);
            return this;
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) : base(context) {}
            
           public AlertDialog Create() => Call<AlertDialog>("create");
           public void Show() => CallVoid("show");
        }
    }
}
