namespace Game.Utils.Json.Converters
{
    public interface IId
    {
        string GetId();
        void SetId(string id);
    }
}
