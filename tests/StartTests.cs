/*
 * Checks an offline start: the deal, seat types, the opening discard, and that the AI seats go on
 * playing without errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class StartTests
{
    [Fact]
    public void OfflineMatchDealsSevenCardsAndOpensTheDiscardPile()
    {
        Start();

        Assert.All(dm.players, p => Assert.Equal(7, p.cards.Count));
        Assert.Equal(PlayerType.Local, Seat(0).playerType);
        Assert.All(dm.players.Skip(1), p => Assert.Equal(PlayerType.AILocal, p.playerType));
        Assert.Single(dm.disCardPile.cards);
        Assert.Equal(dm.activeCard, dm.disCardPile.cards[0]);
        Assert.NotEqual(CardColor.None, dm.activeColor);
        Assert.Single(dm.players, p => p.playerState == PlayerState.InTurn);
        // 29 cards are out: seven for each of the four seats plus the opening discard.
        Assert.Equal(100 - 29, dm.drawCardPile.cards.Count);

        // The AI seats play on by themselves.
        Assert.True(Until(() => dm.disCardPile.cards.Count > 2 || Seat(0).cards.Count != 7, 60));
        Assert.Empty(Engine.exceptions);
    }
}
