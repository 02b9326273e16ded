/*
 * Ends rounds to check scoring, the next deal and the end of a match. The local seat wins by
 * playing a lone card of the active colour; the other seats' card points become its score, both
 * when its hand empties and when the draw pile runs out.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Harness;

public class RoundTests
{
    /// <summary>The local seat plays its last card but one and ends the round.</summary>
    static int LocalEndsRound(GameOptions options, params (CardType, CardColor)[] rest)
    {
        Start(options);
        TurnOf(0);
        // With no rest, this Number4 of the active colour is the whole hand, so playing it ends
        // the round.
        Card last = Hand(0, new[] { (CardType.Number4, dm.activeColor) }.Concat(rest).ToArray())[0];
        Play(last);
        Assert.True(Until(() => dm.endRoundPanel.gameObject.activeSelf));
        return dm.players.Skip(1).Sum(p => p.GetCardPoint());
    }

    [Fact]
    public void WinnerTakesTheOtherHandsPoints()
    {
        int points = LocalEndsRound(new GameOptions());
        Assert.Equal(points, Seat(0).GetScore());
        Assert.Equal("You", dm.endRoundPanel.playerNames[0].text);
        Assert.Equal(points.ToString(), dm.endRoundPanel.scores[0].text);
        // Row 0 is the winner; a losing seat's row shows 0.
        Assert.Equal("0", dm.endRoundPanel.scores[1].text);

        // When the draw pile runs out, the fewest card points win.
        Start();
        TurnOf(0);
        Card draw2 = Hand(0, (CardType.Draw2, dm.activeColor), (CardType.Number0, CardColor.Red))[0];
        // Only index 0 stays in the draw pile, so seat 1 cannot draw the full two and the pile
        // runs out.
        dm.drawCardPile.cards.RemoveRange(1, dm.drawCardPile.cards.Count - 1);
        Play(draw2);
        Assert.True(Until(() => dm.endRoundPanel.gameObject.activeSelf));
        Assert.Equal(3, Seat(0).GetCardPoint());
        // The local seat still wins, scored the other seats' points though its hand is not empty.
        Assert.Equal(dm.players.Skip(1).Sum(p => p.GetCardPoint()), Seat(0).GetScore());
    }

    [Fact]
    public void NextRoundKeepsTheScoresAndDealsAgain()
    {
        int points = LocalEndsRound(new GameOptions { matchType = MatchType.ScoreLimit500 });
        Run(0.1f);
        // A 500 limit is not reached, so continue deals seven each again and the score carries
        // over.
        GameHost.Command("continue");
        Assert.True(Until(() => dm.gameState == GameState.Playing && dm.players.All(p => p.cards.Count == 7)));
        Assert.Equal(points, Seat(0).GetScore());
        Assert.False(dm.endGamePanel.gameObject.activeSelf);
        Assert.Single(dm.disCardPile.cards);
    }

    [Fact]
    public void MatchEndsAfterOneRoundOrAtItsScoreLimit()
    {
        LocalEndsRound(new GameOptions());
        GameHost.Command("continue");
        Assert.True(Until(() => dm.endGamePanel.gameObject.activeSelf, 1));
        Assert.Equal("You", dm.endGamePanel.winnerName.text);

        DeckManager first = dm;
        // Again builds a new DeckManager, so the wait compares against the old instance; the new
        // match starts at zero.
        GameHost.Command("again");
        Assert.True(Until(() => dm != first && dm.gameState == GameState.Playing));
        Assert.Equal(0, Seat(0).GetScore());

        Start(new GameOptions { matchType = MatchType.ScoreLimit200 });
        TurnOf(0);
        // Both seats already stand above the 200 limit, so one more round ends the match.
        Seat(0).AddScore(240);
        Seat(1).AddScore(245);
        Play(Hand(0, (CardType.Number4, dm.activeColor))[0]);
        Assert.True(Until(() => dm.endRoundPanel.gameObject.activeSelf));
        GameHost.Command("continue");
        Assert.True(Until(() => dm.endGamePanel.gameObject.activeSelf, 1));
        Assert.Equal(new[] { "You", "Boss1" }, dm.endGamePanel.playerNames.Take(2).Select(t => t.text));

        GameHost.Command("leave");
        Run(0.1f);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }
}
