/*
 * android.content.DialogInterface.OnClickListener: told which button or item of a dialog was
 * clicked.
 */
using UnityEngine;

namespace UnityAndroidNative.Android.Content
{
    public interface OnClickListener
    {
        void onClick(AndroidJavaObject dialog, int which);
    }
}
