namespace FENNOVO
{
    public interface IScrollHost
    {
        PrefabObjectUI ShowScrollElement(int dataIndex, int visIndex, IxvotraScroll scroll);
        void HideScrollElement(int index, IxvotraScroll scroll);
        void ClearScrollElements(IxvotraScroll scroll);
        float GetScale();
    }
}
