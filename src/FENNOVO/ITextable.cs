namespace FENNOVO
{
    public interface ITextable
    {
        void SetText(string text);
    }
}
