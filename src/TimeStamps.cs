public class TimeStamps
{
    public enum Result
    {
        Victory,
        Defeat,
        GaveUp
    }
}
