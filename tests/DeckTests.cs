/*
 * Loads the basic deck prefab from Resources, expands it with LoadCards and checks its 100 cards:
 * ids, set order, colour spread, card types and pack.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DeckTests
{
    [Fact]
    public void BasicDeckExpandsIntoItsCardsWithIdsInSetOrder()
    {
        GameHost.Start(new GameOptions());
        DeckData deck = (Object.Instantiate(Resources.Load("Deck/Deck_Basic")) as GameObject).GetComponent<DeckData>();
        deck.LoadCards();

        // The total adds up as four colours of 23 cards each (92), plus four Wild and four
        // WildDraw4 with no colour, giving 100.
        Assert.Equal(100, deck.cards.Count);
        // Ids must run from 0 upward in the order the cards were produced, with no gaps or
        // repeats.
        Assert.Equal(Enumerable.Range(0, 100), deck.cards.Select(c => c.id));
        // A set of colour All gives one card of each colour per number, colour by colour.
        Assert.Equal(new[] { CardColor.Red, CardColor.Blue, CardColor.Green, CardColor.Yellow }, deck.cards.Take(4).Select(c => c.cardColor));
        Assert.All(deck.cards.Take(4), c => Assert.Equal(CardType.Number0, c.cardType));
        foreach (CardColor color in new[] { CardColor.Red, CardColor.Blue, CardColor.Green, CardColor.Yellow })
        {
            Assert.Equal(23, deck.cards.Count(c => c.cardColor == color));
            Assert.Equal(2, deck.cards.Count(c => c.cardColor == color && c.cardType == CardType.Number7));
            Assert.Single(deck.cards, c => c.cardColor == color && c.cardType == CardType.Discard);
        }
        Assert.Equal(4, deck.cards.Count(c => c.cardType == CardType.Wild && c.cardColor == CardColor.None));
        Assert.Equal(4, deck.cards.Count(c => c.cardType == CardType.WildDraw4 && c.cardColor == CardColor.None));
        Assert.All(deck.cards, c => Assert.Equal(CardPack.Basic, c.cardPack));
    }
}
