using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The seats by score, highest first, and the match's winner.
/// </summary>
public class EndGamePanel : MonoBehaviour
{
    public Text[] playerNames;
    public Text[] scores;
    public Text winnerName;

    public void Load()
    {
        Player[] ranking = DeckManager.instance.players.OrderByDescending(p => p.GetScore()).ToArray();
        for (int i = 0; i < ranking.Length; i++)
        {
            playerNames[i].text = ranking[i].pName;
            scores[i].text = ranking[i].GetScore().ToString();
        }
        winnerName.text = ranking[0].pName;
    }
}
