using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewProfileReachesTheMainScreenWithItsTeam()
    {
        GameManager game = GameRun.StartToMainScreen();

        PlayerInfo player = game.GetPlayerInfo();
        Assert.Equal(0, player.m_PlayerLevel);
        Assert.NotNull(player.m_TutorialNew);
        Assert.True(game.GetGUIMan().m_WinMain.gameObject.activeSelf);
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[Exception]"));
    }
}
