/*
 * android.os.Parcelable: marks the wrappers whose objects can travel in an Intent.
 */
namespace UnityAndroidNative.Android.Os
{
    public interface Parcelable
    {
    }
}
