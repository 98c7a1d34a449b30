using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Events;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Quests handed out, tracked, claimed, and the daily reset.
public class QuestTests
{
    private const QuestsManager.QuestListType Quests = QuestsManager.QuestListType.Quests;
    private const QuestsManager.QuestListType Daily = QuestsManager.QuestListType.DailyQuests;

    private static void SummonWithCommonScroll(PlayerInfo player)
    {
        BasicParams.SummonClass.Summon summon = BasicParams.m_SummonClass.m_Summons.First(s => s.m_Name == "CommonScroll");
        player.GiveResources(summon.m_Price);
        Assert.Equal(IxvotraErrors.NoError, player.SummonHero(summon, 1));
    }

    [Fact]
    public void TutorialQuestIsClaimedAndItsFollowerIsTrackedAndClaimed()
    {
        GameManager game = GameRun.StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        PlayerQuests quests = player.m_PlayerQuests;

        // the tutorial's quest is done; its followers are handed out
        Assert.True(quests.HasQuestCompleted(Quests, 1));
        Assert.True(quests.HasQuest(Quests, 2));
        Assert.False(quests.HasQuestCompleted(Quests, 2));
        quests.ClaimQuest(QuestsManager.GetQuest(Quests, 2));
        Assert.False(quests.HasQuestClaimed(Quests, 2));
        int gems = player.GetResources(PlayerInfo.ResourceType.Gems);
        quests.ClaimQuest(QuestsManager.GetQuest(Quests, 1));
        Assert.True(quests.HasQuestClaimed(Quests, 1));
        Assert.Equal(gems + 50, player.GetResources(PlayerInfo.ResourceType.Gems));

        // a scroll summon completes quest 2 (and the daily summon quest); its claim pays a common scroll
        SummonWithCommonScroll(player);
        Assert.True(quests.HasQuestCompleted(Quests, 2));
        Assert.True(quests.HasQuestCompleted(Daily, 103));
        int scrolls = player.GetResources(PlayerInfo.ResourceType.CommonScroll);
        quests.ClaimQuest(QuestsManager.GetQuest(Quests, 2));
        Assert.Equal(scrolls + 1, player.GetResources(PlayerInfo.ResourceType.CommonScroll));
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    [Fact]
    public void NewDayResetsAClaimedDailyQuestSoItCanBeDoneAgain()
    {
        GameManager game = GameRun.StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        PlayerQuests quests = player.m_PlayerQuests;
        SummonWithCommonScroll(player);
        quests.ClaimQuest(QuestsManager.GetQuest(Daily, 103));
        Assert.True(quests.HasQuestClaimed(Daily, 103));

        game.GetEventManager().OnDayChanged(IxvotraTime.GetCurrentDay() + 1);
        Assert.False(quests.HasQuestClaimed(Daily, 103));
        Assert.False(quests.HasQuestCompleted(Daily, 103));
        int magic = player.GetResources(PlayerInfo.ResourceType.Magic);
        SummonWithCommonScroll(player);
        quests.ClaimQuest(QuestsManager.GetQuest(Daily, 103));
        Assert.Equal(magic + 300, player.GetResources(PlayerInfo.ResourceType.Magic));
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }

    // Every quest has an id of its own: finishing the tutorial's quest pays the Scores event nothing,
    // and its kill quest, once done, pays its points.
    [Fact]
    public void EventQuestAloneCountsForTheScoresEvent()
    {
        GameManager game = GameRun.StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        ScoresEvent scores = (ScoresEvent)player.GetPlayerActiveEvents().Events.Single(ev => ev.EventName == "Scores_Event");
        Assert.True(player.m_PlayerQuests.HasQuestCompleted(Quests, 1));
        Assert.Equal(0, scores.TotalPoints);

        int quest = ((PointsRewardedQuestEventInfo)scores.ActiveEvents.Single(ev => ev.EventName == "Scores_Kill").Info).QuestId;
        game.GetEventManager().QuestCompleted(player.m_PlayerQuests.GetQuestsByType(QuestsManager.QuestListType.EventsQuests).m_ActiveQuests[quest], player);
        Assert.Equal(20, scores.TotalPoints);
    }

    // A newer quests list, as the loader hands it over while the game runs, changes a running task's count.
    [Fact]
    public void NewerListRaisesTheCountOfARunningDailyQuest()
    {
        GameManager game = GameRun.StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        JObject list = JObject.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "Lists", "QuestsList.txt")));
        list["DailyQuests"]["103"]["tasks"][0]["count"] = 2;
        QuestsManager.PrepareQuests(game.GetEventManager(), list.ToObject<Dictionary<string, Dictionary<int, QuestsManager.QuestBase>>>());

        SummonWithCommonScroll(player);
        Assert.False(player.m_PlayerQuests.HasQuestCompleted(Daily, 103));
        SummonWithCommonScroll(player);
        Assert.True(player.m_PlayerQuests.HasQuestCompleted(Daily, 103));
    }

    // A newer list that names the monster of a running task and adds a task to its quest: a summon of
    // another monster counts for the new task alone.
    [Fact]
    public void NewerListNamesTheMonsterAndAddsATaskToARunningDailyQuest()
    {
        GameManager game = GameRun.StartPastTutorial();
        PlayerInfo player = game.GetPlayerInfo();
        JObject list = JObject.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "Lists", "QuestsList.txt")));
        JArray tasks = (JArray)list["DailyQuests"]["103"]["tasks"];
        tasks[0]["name"] = "Titan_Fire";
        tasks.Add(new JObject { ["taskType"] = "SummonMonsters", ["count"] = 1, ["id"] = 2 });
        QuestsManager.PrepareQuests(game.GetEventManager(), list.ToObject<Dictionary<string, Dictionary<int, QuestsManager.QuestBase>>>());

        SummonWithCommonScroll(player);
        QuestsManager.QuestBase quest = QuestsManager.GetQuest(Daily, 103);
        Assert.Equal(0, quest.m_Tasks[0].GetProgress());
        Assert.True(quest.m_Tasks[1].IsTaskCompleted());
        Assert.False(player.m_PlayerQuests.HasQuestCompleted(Daily, 103));
    }
}
