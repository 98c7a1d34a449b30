// Stand-in for the Facebook namespace (Facebook SDK for Unity): TeldeTor/WelcomeWindow.cs imports it and uses none of its types, so the namespace only has to exist.
namespace Facebook
{
    internal static class FacebookNamespace
    {
    }
}
