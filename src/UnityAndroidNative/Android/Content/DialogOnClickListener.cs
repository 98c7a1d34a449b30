/*
 * A JavaProxy that implements Android's DialogInterface.OnClickListener. Java's onClick calls
 * arrive here and are passed on to a Unity callback as the clicked index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityAndroidNative.Private;
namespace UnityAndroidNative.Android.Content
{
    public class DialogOnClickListener : JavaProxy, OnClickListener
    {
        private UnityAction<int> m_CallBack;
        
        /// <summary>
        /// which is the button constant (for example -1 for positive) or the index of the list item
        /// that was clicked.
        /// </summary>
        public void onClick(AndroidJavaObject dialog, int which) {
            m_CallBack.Invoke(which);
        }

        public DialogOnClickListener(UnityAction<int> cb)
            : base("android.content.DialogInterface$OnClickListener")
        {
            m_CallBack = cb;
        }
    }
}
