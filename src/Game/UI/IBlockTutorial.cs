namespace Game.UI
{
    public interface IBlockTutorial
    {
        void BlockForTutorial(bool block);
    }

    public interface IBlockElement
    {
        void BlockElement(bool block);
    }
}
