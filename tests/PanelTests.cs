/*
 * Checks the overlay panels through typed commands: the home confirmation, escape order, the
 * settings window's effect on the turn clock, the tutorial's fixed deal and emoji display. Each
 * test steps a few frames after a command before checking what is shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Harness;

public class PanelTests
{
    [Fact]
    public void HomeConfirmationQuitsOnOkAndNotOnClose()
    {
        Start();
        GameHost.Command("home");
        Assert.NotNull(RoomManager.instance.confirmationPanel);
        // Close drops the confirmation and stays in the Game scene; ok then sets isQuit and loads
        // Home.
        GameHost.Command("close");
        Run(0.3f);
        Assert.True(RoomManager.instance.confirmationPanel == null);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);

        GameHost.Command("home");
        Run(0.1f);
        GameHost.Command("ok");
        Run(0.3f);
        Assert.True(RoomManager.instance.isQuit);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapeClosesTheTopmostPanelThenTheSettingsWindow()
    {
        Start();
        GameHost.Command("settings");
        GameHost.Command("home");
        Run(0.1f);
        Assert.NotNull(RoomManager.instance.confirmationPanel);
        // The first escape closes only the confirmation on top, the second the settings window.
        GameHost.Command("esc");
        Run(0.1f);
        Assert.True(RoomManager.instance.confirmationPanel == null);
        Assert.True(dm.settingWindow.activeSelf);
        GameHost.Command("esc");
        Run(0.1f);
        Assert.False(dm.settingWindow.activeSelf);
    }

    [Fact]
    public void OfflineSettingsWindowStopsTheTurnClock()
    {
        Start();
        TurnOf(0);
        Hand(0, (CardType.Wild, CardColor.None));
        GameHost.Command("settings");
        Run(0.1f);
        // Read after the window opens; two maxTime spans later the clock has not moved and the
        // turn has not passed. Back resumes it.
        float clock = Seat(0).playTime;
        Run(Common.maxTime * 2);
        Assert.Equal(clock, Seat(0).playTime);
        Assert.Equal(Seat(0), dm.activePlayer);

        GameHost.Command("back");
        Run(1);
        Assert.True(Seat(0).playTime > clock);
    }

    [Fact]
    public void TutorialDealsItsDeckUnshuffledAndShowsInstructions()
    {
        Start(new GameOptions { tutorial = true });
        Assert.NotNull(RoomManager.instance.instructionPanel);
        Assert.False(dm.settingButton.gameObject.activeSelf);
        // The tutorial's seat 1 moves first and the local seat holds yellow 4 to 10 in order over
        // a yellow Number0.
        Assert.Equal(Seat(1), dm.activePlayer);
        Assert.All(Seat(0).cards, c => Assert.Equal(CardColor.Yellow, c.cardColor));
        Assert.Equal(new[] { CardType.Number4, CardType.Number5, CardType.Number6, CardType.Number7, CardType.Number8, CardType.Number9, CardType.Number10 },
            Seat(0).cards.Select(c => c.cardType));
        Assert.Equal(CardType.Number0, dm.activeCard.cardType);
        Assert.Equal(CardColor.Yellow, dm.activeColor);
    }

    [Fact]
    public void EmojiShowsOverTheLocalSeatForTwoSeconds()
    {
        Start();
        GameHost.Command("emoji");
        Run(0.1f);
        Assert.True(dm.emojiPanel.gameObject.activeSelf);
        // Emoji 3 adds one object under the local seat's anchor and closes the panel; after two
        // seconds it is gone.
        GameHost.Command("emoji 3");
        Run(0.1f);
        Assert.Equal(1, dm.playerEmojiAnchors[0].childCount);
        Assert.False(dm.emojiPanel.gameObject.activeSelf);
        Assert.True(dm.emojiButton.gameObject.activeSelf);
        Run(2);
        Assert.Equal(0, dm.playerEmojiAnchors[0].childCount);
    }
}
