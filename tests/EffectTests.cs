/*
 * Checks each card effect and the challenge, stack and timeout rules on a seeded game. Each test
 * deals chosen hands through Harness, has the local seat play a card or lets seat 3 play one on
 * it, steps the engine until the turn moves, then asserts on hands, colour and direction. Tests
 * that call Start again part-way read the new game from then on.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class EffectTests
{
    /// <summary>
    /// A number type that differs from the active card's type. Paired with Other, which is never
    /// the active colour, it makes a filler card that matches the active card neither way, so the
    /// hand still holds a card after the real one is played.
    /// </summary>
    static CardType Unplayable => dm.activeType == CardType.Number9 ? CardType.Number8 : CardType.Number9;

    /// <summary>The local seat plays a card of the active colour (a wild one has none).</summary>
    static Card LocalPlays(CardType type, GameOptions options = null)
    {
        Start(options);
        TurnOf(0);
        // Wild cards sit in the deck with CardColor.None, so Hand must look them up by that
        // colour; other types take the active colour so they play on colour alone.
        CardColor color = type == CardType.Wild || type == CardType.WildDraw4 ? CardColor.None : dm.activeColor;
        Card c = Hand(0, (type, color), (Unplayable, Other))[0];
        // The first click only selects the card; the second plays it.
        Play(c);
        Assert.True(Until(() => dm.activeCard == c));
        return c;
    }

    /// <summary>Seat 3 plays the card of the active colour on the local seat, who holds the second hand.</summary>
    static void Seat3Plays(CardType type, GameOptions options, params (CardType, CardColor)[] localHand)
    {
        Start(options);
        TurnOf(3);
        Hand(0, localHand);
        // The hand is replaced right after TurnOf, before the AI acts, so the given card is its
        // only match and it plays it on the local seat.
        Hand(3, (type, type == CardType.WildDraw4 ? CardColor.None : dm.activeColor), (Unplayable, Other));
        Assert.True(Until(() => dm.activePlayer == Seat(0) && Seat(0).playerState == PlayerState.InTurn && dm.activeCard.cardType == type));
        // Five more 0.02 s frames before callers read flags such as isChallenge or isStack.
        Run(0.1f);
    }

    [Fact]
    public void SkipPassesOverTheNextSeat()
    {
        LocalPlays(CardType.Skip);
        int count = Seat(1).cards.Count;
        Assert.True(Until(() => dm.activePlayer == Seat(2)));
        Assert.Equal(count, Seat(1).cards.Count);
    }

    [Fact]
    public void ReverseTurnsTheDirectionAndItsIndicator()
    {
        LocalPlays(CardType.Reverse);
        // From seat 0 the reversed order reaches seat 3, not seat 1.
        Assert.True(Until(() => dm.activePlayer == Seat(3)));
        Run(0.1f);
        Assert.Equal(GameDirection.CounterClockWise, dm.gameDirection);
        Assert.Equal(-1f, dm.turnDirection.transform.localScale.z);
    }

    [Fact]
    public void Draw2MakesTheNextSeatDrawTwoAndLoseItsTurn()
    {
        LocalPlays(CardType.Draw2);
        int count = Seat(1).cards.Count;
        Assert.True(Until(() => dm.activePlayer == Seat(2)));
        Assert.Equal(count + 2, Seat(1).cards.Count);
    }

    [Fact]
    public void WildDraw4TakesTheClickedColourAndTheNextSeatDrawsFour()
    {
        LocalPlays(CardType.WildDraw4);
        int count = Seat(1).cards.Count;
        Run(1.5f);
        GameHost.Command("yellow");
        Assert.True(Until(() => dm.activePlayer == Seat(2)));
        Assert.Equal(CardColor.Yellow, dm.activeColor);
        Assert.Equal(count + 4, Seat(1).cards.Count);
    }

    [Fact]
    public void UnpickedWildGetsAColourFromTheMastersTimeout()
    {
        LocalPlays(CardType.Wild);
        // One second short of the selection limit the wild still has no colour; within five more
        // seconds the turn passes with some colour set.
        Run(Common.maxTimeSellect - 1);
        Assert.Equal(CardColor.None, dm.activeColor);
        Assert.True(Until(() => dm.activePlayer == Seat(1), 5));
        Assert.NotEqual(CardColor.None, dm.activeColor);
    }

    [Fact]
    public void DiscardLetsTheSeatPlayOnInThatColourUntilItSkips()
    {
        Start();
        TurnOf(0);
        CardColor color = dm.activeColor;
        Card[] hand = Hand(0, (CardType.Discard, color), (CardType.Number4, color), (Unplayable, Other));
        Play(hand[0]);
        // The Discard keeps the seat in turn, so it may go on in that colour: the Number4 can be
        // played and the filler cannot.
        Assert.True(Until(() => Seat(0).playerEffect == PlayerEffectType.Discard && dm.gameState == GameState.Playing));
        Assert.Equal(Seat(0), dm.activePlayer);
        Assert.True(dm.skipButton.gameObject.activeSelf);
        Assert.True(hand[1].cardObject.isPlayable);
        Assert.False(hand[2].cardObject.isPlayable);

        Play(hand[1]);
        Assert.True(Until(() => dm.activeCard == hand[1] && dm.gameState == GameState.Playing));
        Assert.Equal(Seat(0), dm.activePlayer);
        GameHost.Command("skip");
        Assert.True(Until(() => dm.activePlayer == Seat(1)));
        Assert.Equal(new[] { hand[2] }, Seat(0).cards);
    }

    [Fact]
    public void DrawColorMakesTheNextSeatDrawUntilThatColour()
    {
        CardColor color = LocalPlays(CardType.DrawColor).cardColor;
        // Cards beyond this count are taken as seat 1's draws.
        int count = Seat(1).cards.Count;
        Assert.True(Until(() => dm.activePlayer == Seat(2), 60));
        Assert.True(Seat(1).cards.Count > count);
        Assert.Equal(color, Seat(1).cards.Last().cardColor);
        // The last draw has the DrawColor's colour and all earlier ones differ; for example, red
        // then yellow then green stops at green when green is that colour.
        Assert.All(Seat(1).cards.Skip(count).SkipLast(1), c => Assert.NotEqual(color, c.cardColor));
    }

    [Fact]
    public void AISeatWithoutAPlayableCardDrawsOneAndPasses()
    {
        Start();
        TurnOf(1);
        Hand(1, (Unplayable, Other));
        // Index 0 is the top, since Hand returns cards to the end, so seat 1 draws a card of
        // neither the active colour nor the active type. ToList fixes the selection before the
        // loop edits the list it enumerates.
        foreach (Card c in dm.drawCardPile.cards.Where(c => c.cardColor == Other && c.cardType != dm.activeType).Take(3).ToList())
        {
            dm.drawCardPile.cards.Remove(c);
            dm.drawCardPile.cards.Insert(0, c);
        }
        Assert.True(Until(() => dm.activePlayer == Seat(2)));
        Assert.Equal(2, Seat(1).cards.Count);
    }

    [Fact]
    public void OneCardLeftCallsUno()
    {
        LocalPlays(CardType.Number4);
        Animator uno = Enumerable.Range(0, dm.transform.childCount).Select(dm.transform.GetChild)
            .Single(t => t.name == "Player_Effect_CallUNO").GetComponent<Animator>();
        Assert.True(Until(() => uno.state == "Active", 2));
    }

    [Fact]
    public void StackedDraw2sAddUpForTheSeatThatCannotStack()
    {
        Start(new GameOptions { stackRule = true });
        TurnOf(0);
        Hand(1, (CardType.Draw2, Other), (CardType.Number4, Other));
        Hand(2, (CardType.Number4, Other), (CardType.Number5, Other));
        Play(Hand(0, (CardType.Draw2, dm.activeColor), (Unplayable, Other))[0]);

        Assert.True(Until(() => dm.activePlayer == Seat(3)));
        Assert.Single(Seat(1).cards);
        // Seat 2's two cards plus 2 + 2 for the two Draw2s.
        Assert.Equal(2 + 4, Seat(2).cards.Count);
    }

    [Fact]
    public void ChallengeCostsTheGuiltyFourAndAFailedChallengerSix()
    {
        GameOptions challenge = new GameOptions { challengeRule = true };
        Seat3Plays(CardType.WildDraw4, challenge, (CardType.Number4, CardColor.Red));
        Assert.True(Seat(0).isChallenge);
        Assert.True(dm.challengeButton.gameObject.activeSelf);
        GameHost.Command("challenge");
        Assert.True(Until(() => dm.activePlayer == Seat(1)));
        // Seat 3 kept only the filler, none of the previous colour, so the challenge fails and the
        // challenger goes from one card to 1 + 6.
        Assert.Equal(1 + 6, Seat(0).cards.Count);

        Seat3Plays(CardType.WildDraw4, challenge, (CardType.Number4, CardColor.Red));
        // Seat 3 now holds a card of lastActiveColor, the colour before the WildDraw4, so the
        // challenge succeeds: it draws four and the local seat keeps its one card.
        Hand(3, (CardType.Number5, dm.lastActiveColor));
        GameHost.Command("challenge");
        Assert.True(Until(() => dm.activePlayer == Seat(1)));
        Assert.Equal(1 + 4, Seat(3).cards.Count);
        Assert.Single(Seat(0).cards);
    }

    [Fact]
    public void TimeOutDrawsTwoSixForALapsedChallengeAndTheSumForALapsedStack()
    {
        Start();
        TurnOf(0);
        Hand(0, (CardType.Wild, CardColor.None));
        Assert.True(Until(() => dm.activePlayer == Seat(1), Common.maxTime + 3));
        Assert.Equal(1 + 2, Seat(0).cards.Count);

        Seat3Plays(CardType.WildDraw4, new GameOptions { challengeRule = true }, (CardType.Number4, CardColor.Red));
        Assert.True(Until(() => dm.activePlayer == Seat(1), Common.maxTime + 3));
        Assert.Equal(1 + 6, Seat(0).cards.Count);

        // The red Draw2 could stack, which sets isStack; letting it lapse leaves the two held
        // cards plus 2 + 2.
        Seat3Plays(CardType.Draw2, new GameOptions { stackRule = true }, (CardType.Draw2, CardColor.Red), (CardType.Number4, CardColor.Red));
        Assert.True(Seat(0).isStack);
        Assert.True(Until(() => dm.activePlayer == Seat(1), Common.maxTime + 3));
        Assert.Equal(2 + 2 + 2, Seat(0).cards.Count);
    }
}
