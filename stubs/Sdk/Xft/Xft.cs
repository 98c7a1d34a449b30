// Stand-in for the Xft namespace (Xffect effects library): CameraTracker.cs imports it and uses none of its types, so the namespace only has to exist.
namespace Xft
{
    internal static class XftNamespace
    {
    }
}
