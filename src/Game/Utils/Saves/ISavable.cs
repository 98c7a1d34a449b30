namespace Game.Utils.Saves
{
    public interface ISavable
    {
    }

    public interface ISaveDate
    {
        ISavable GetSaveData();
        void SetData(ISavable data);
    }
}
