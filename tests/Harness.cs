using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does and steps the engine at 50 frames a second.</summary>
static class Harness
{
    public static DeckManager dm => DeckManager.instance;
    public static Player Seat(int i) => dm.players[i];

    public static void Start(GameOptions options = null, int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        GameHost.Start(options ?? new GameOptions());
        Assert.True(Until(() => dm != null && dm.gameState == GameState.Playing, 60));
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.02f)
        {
            Engine.Step(0.02f);
        }
    }

    public static bool Until(Func<bool> done, float seconds = 30)
    {
        for (float t = 0; t < seconds && !done(); t += 0.02f)
        {
            Engine.Step(0.02f);
        }
        return done();
    }

    /// <summary>Waits for a fresh turn of the seat, before an AI seat thinks.</summary>
    public static void TurnOf(int seat) =>
        Assert.True(Until(() => dm.activePlayer == Seat(seat) && Seat(seat).playerState == PlayerState.InTurn && dm.gameState == GameState.Playing && !Seat(seat).isPlay, 120));

    /// <summary>Gives the seat the hand: its cards go back under the draw pile and these come from it or another hand.</summary>
    public static Card[] Hand(int seat, params (CardType type, CardColor color)[] cards)
    {
        Player p = Seat(seat);
        foreach (Card c in p.cards)
        {
            c.player = null;
            c.cardStatus = CardStatus.OnDeck;
            c.SpawnBack();
            dm.drawCardPile.cards.Add(c);
        }
        p.cards.Clear();
        Card[] given = cards.Select(w =>
        {
            Card c = dm.drawCardPile.cards.Concat(dm.players.SelectMany(o => o.cards)).First(d => d.cardType == w.type && d.cardColor == w.color && d.player != p);
            dm.drawCardPile.cards.Remove(c);
            c.player?.cards.Remove(c);
            p.cards.Add(c);
            c.player = p;
            if (p.playerType == PlayerType.Local)
            {
                c.SpawnCard();
            }
            return c;
        }).ToArray();
        p.ArrangeCard();
        p.SuggestionCards();
        return given;
    }

    /// <summary>A click on that card of the local hand, as the example's typed number.</summary>
    public static void Click(Card c)
    {
        GameHost.Command((Seat(0).cards.IndexOf(c) + 1).ToString());
        Engine.Step(0.02f);
    }

    public static void Play(Card c)
    {
        Click(c);
        Click(c);
    }

    /// <summary>A colour other than the active one.</summary>
    public static CardColor Other => (CardColor)(((int)dm.activeColor + 1) % 4);
}
