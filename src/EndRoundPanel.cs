using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scores a round: the winner takes the card points left in the other hands.
/// </summary>
public class EndRoundPanel : MonoBehaviour
{
    public Text[] playerNames;
    public Text[] cardPoints;
    public Text[] scores;

    bool isEndMatch;

    /// <summary>
    /// The winner is the seat with no card left or, when the draw pile ran out, the seat with the
    /// fewest card points.
    /// </summary>
    public void Load()
    {
        Player[] players = DeckManager.instance.players;
        Player winner = players[0];
        foreach (Player p in players)
        {
            if (p.cards.Count == 0 || (winner.cards.Count > 0 && p.GetCardPoint() < winner.GetCardPoint()))
            {
                winner = p;
            }
        }

        int points = 0;
        foreach (Player p in players)
        {
            if (p != winner)
            {
                points += p.GetCardPoint();
            }
        }
        winner.AddScore(points);
        winner.Win();

        for (int i = 0; i < players.Length; i++)
        {
            playerNames[i].text = players[i].pName;
            cardPoints[i].text = players[i].GetCardPoint().ToString();
            scores[i].text = players[i].GetScore().ToString();
        }

        // The limit is the number that matchTypeText shows, as in "Match Point: 250".
        string text = DeckManager.instance.matchTypeText.text;
        int limit;
        isEndMatch = DeckManager.instance.matchType == MatchType.OneRound
            || (int.TryParse(text.Substring(text.IndexOf(':') + 1), out limit) && winner.GetScore() >= limit);
    }

    public void OnContinue()
    {
        if (isEndMatch)
        {
            DeckManager.instance.OnEndGamePanel();
        }
        else
        {
            DeckManager.instance.ReLoadRound();
        }
    }
}
