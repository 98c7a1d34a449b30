namespace Game.UI
{
    public interface IBlockTutorial
    {
    }

    public interface IBlockElement
    {
    }
}
