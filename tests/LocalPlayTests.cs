/*
 * Drives the local hand through typed commands: a click plays only a matching card, a drawn card
 * shows face up and skip passes, a colour picked on an own wild takes effect, and a selected card
 * can be moved. Each test waits for the local turn and deals a hand first.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class LocalPlayTests
{
    [Fact]
    public void ClickedCardIsPlayedOnlyWhenPlayable()
    {
        Start();
        TurnOf(0);
        // A number type unlike the active one, so (number, Other) matches nothing while (number,
        // activeColor) matches by colour.
        CardType number = dm.activeType == CardType.Number5 ? CardType.Number6 : CardType.Number5;
        Card[] hand = Hand(0, (number, Other), (number, dm.activeColor), (CardType.Number9, Other));

        // The unplayable card stays in the hand and the turn does not move.
        Play(hand[0]);
        Run(1);
        Assert.Contains(hand[0], Seat(0).cards);
        Assert.Equal(Seat(0), dm.activePlayer);

        Play(hand[1]);
        Assert.True(Until(() => dm.activePlayer != Seat(0)));
        Assert.Equal(hand[1], dm.disCardPile.cards.Last());
        Assert.Equal(new[] { hand[0], hand[2] }, Seat(0).cards);
        Assert.Empty(Engine.exceptions);
    }

    [Fact]
    public void DrawnCardIsFaceUpAndSkipEndsTheTurn()
    {
        Start();
        TurnOf(0);
        Hand(0, (CardType.Wild, CardColor.None), (CardType.Number9, Other));
        Run(0.1f);

        GameHost.Command("draw");
        Assert.True(Until(() => Seat(0).cards.Count == 3));
        // The drawn card is whichever is neither the Wild nor the filler.
        Card drawn = Seat(0).cards.Single(c => c.cardType != CardType.Wild && !(c.cardType == CardType.Number9 && c.cardColor == Other));
        Assert.False(drawn.isBack);
        Run(0.1f);
        Assert.False(dm.drawButton.gameObject.activeSelf);
        Assert.True(dm.skipButton.gameObject.activeSelf);

        GameHost.Command("skip");
        Assert.True(Until(() => dm.activePlayer == Seat(1)));
        Assert.Equal(3, Seat(0).cards.Count);
    }

    [Fact]
    public void ColourClickedOnOwnWildBecomesTheActiveColour()
    {
        Start();
        TurnOf(0);
        Card wild = Hand(0, (CardType.Wild, CardColor.None), (CardType.Number9, CardColor.Red))[0];
        Play(wild);
        // Pause marks the wait for the colour choice.
        Assert.True(Until(() => dm.activeCard == wild && dm.gameState == GameState.Pause, 5));
        Run(1.5f);

        GameHost.Command("green");
        Assert.True(Until(() => dm.activePlayer != Seat(0), 10));
        Assert.Equal(CardColor.Green, dm.activeColor);
    }

    [Fact]
    public void SelectedCardMovedBesideAnotherLandsRightAfterIt()
    {
        Start();
        TurnOf(0);
        Card[] hand = Hand(0, (CardType.Number4, CardColor.Red), (CardType.Number5, CardColor.Red), (CardType.Number6, CardColor.Red));

        Click(hand[0]);
        Assert.True(hand[0].cardObject.isSellected);
        Click(hand[2]);

        // With [4, 5, 6], selecting the 4 and clicking the 6 moves it just after, giving [5, 6,
        // 4], and plays nothing.
        Assert.Equal(new[] { hand[1], hand[2], hand[0] }, Seat(0).cards);
        Assert.Equal(Seat(0), dm.activePlayer);
    }
}
