using System;
using System.Collections.Generic;

public enum CardColor { Red, Blue, Green, Yellow, None }

public enum CardSetColor { None, Red, Blue, Green, Yellow, All }

public enum CardType { Number0, Number4, Number5, Number6, Number7, Number8, Number9, Number10, Skip, Reverse, DrawColor, Discard, Draw2, Wild, WildDraw4, None }

public enum CardPack { Basic }

public enum CardStatus { None, OnDeck, OnPlayer, InActive }

public enum PlayerType { Local, AILocal, Remote, AIRemote }

public enum PlayerState { None, Waiting, InTurn }

public enum GameState { None, Waiting, Loading, Playing, Pause, EndGame }

public enum GameDirection { ClockWise, CounterClockWise }

public enum MatchType { OneRound, ScoreLimit200, ScoreLimit300, ScoreLimit500 }

/// <summary>
/// Each value is the index of its effect in DeckManager's card effects.
/// </summary>
public enum CardEffectType
{
    Skip, Reverse_0, Reverse_1, Draw2, Wild, WildDraw4,
    Discard_Red, Discard_Blue, Discard_Green, Discard_Yellow,
    DrawColor_Red, DrawColor_Blue, DrawColor_Green, DrawColor_Yellow
}

/// <summary>
/// Each value from 0 is the index of its effect in DeckManager's player effects; None shows
/// nothing, and DrawColor and Discard turn into other effects before any is shown.
/// </summary>
public enum PlayerEffectType
{
    None = -1,
    Draw2, Draw4, Draw6, Draw8, Draw10, Draw12, Draw14, Draw16,
    Skip, CallUNO, Challenge, Stacking, TimeOut,
    DrawColor_Red, DrawColor_Blue, DrawColor_Green, DrawColor_Yellow,
    DrawColor, Discard
}

public static class Common
{
    // Seconds for a turn, and for picking a colour.
    public static float maxTime = 15f;
    public static float maxTimeSellect = 5f;
    public static int playerCardNumber = 7;

    /// <summary>
    /// The names of the card effects that have a prefab, in enum order.
    /// </summary>
    public static string[] GetAllCardEffectType(CardPack cardPack)
    {
        return Enum.GetNames(typeof(CardEffectType));
    }

    /// <summary>
    /// The names of the player effects that have a prefab, in enum order, so that the list index
    /// is the enum value.
    /// </summary>
    public static string[] GetAllPlayerEffectType(CardPack cardPack)
    {
        List<string> names = new List<string>();
        for (PlayerEffectType t = PlayerEffectType.Draw2; t < PlayerEffectType.DrawColor; t++)
        {
            names.Add(t.ToString());
        }
        return names.ToArray();
    }
}
