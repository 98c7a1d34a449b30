// Stand-in for the CI.QuickSave namespace (QuickSave library): IInAppItem.cs imports it and uses none of its types, so the namespace only has to exist.
namespace CI.QuickSave
{
    internal static class QuickSaveNamespace
    {
    }
}
