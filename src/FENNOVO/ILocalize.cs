namespace FENNOVO
{
    public interface ILocalize
    {
        void Localize();
    }
}
