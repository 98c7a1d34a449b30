namespace Messager
{
    public class ProfileContainer
    {
        public enum AchievementType
        {
            FinishTutorial,
            CompleteStoryDungeon
        }
    }
}
