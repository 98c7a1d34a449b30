/*
 * Base wrapper for Java dialogs, giving chainable title setters and showing the dialog.
 */
using System;
using UnityEngine;
using UnityAndroidNative.Java.Lang;
namespace UnityAndroidNative.Android.App
{
    public class Dialog : Java.Lang.Object
    {
        /// <summary>
        /// These negative ids match Android's DialogInterface button constants. They are the value
        /// a click listener receives as "which".
        /// </summary>
        public const int BUTTON_POSITIVE = -1;
        public const int BUTTON_NEGATIVE = -2;
        public const int BUTTON_NEUTRAL = -3;
 
        public Dialog(IntPtr obj) : base(obj)
        {}
        
        
        public Dialog SetTitle(string title)
        {
            CallVoid("setTitle", title);
            return this;
        }

        /// <summary>
        /// titleId is an Android string resource id, not literal text.
        /// </summary>
        public Dialog SetTitle(int titleId)
        {
            CallVoid("setTitle", titleId);
            return this;
        }

        public void Show() => CallVoid("show");
    }
}
