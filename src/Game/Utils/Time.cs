namespace Game.Utils
{
    public static class Time
    {
        public const int SecsInMin = 60;
        public const int SecsInHour = 3600;
        public const int SecsInDay = 86400;
        public const int SecsInWeek = 604800;
    }
}
