/*
 * Expands a list of card sets into individual Card objects that all share cardPack. LoadCards
 * walks cardSets in order and creates cardNumber cards for each set, giving each card a running
 * index as its id. Clear empties the result list. LoadCards only appends to cards, so rebuilding
 * the deck needs Clear to be called first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckData : MonoBehaviour
{
    public int id;
    public List<CardSet> cardSets = new List<CardSet>();
    public List<Card> cards = new List<Card>();
    public CardPack cardPack;

    public void LoadCards()
    {
        // The index runs across all sets, so ids are consecutive: a Red set of 2 followed by a
        // Blue set of 1 gives red ids 0 and 1 and blue id 2. The index restarts at 0 on every
        // call.
        int index = 0;
        for(int i=0; i<cardSets.Count; i++)
        {
            if(cardSets[i].cardColor == CardSetColor.None)
            {
                for (int j = 0; j < cardSets[i].cardNumber; j++)
                {
                    // A None set makes colorless cards, and each named set color below maps to the
                    // matching CardColor.
                    Card card = new Card(index, CardColor.None, cardSets[i].cardType, cardPack);
                    cards.Add(card);
                    index++;
                }

            }

            else if(cardSets[i].cardColor == CardSetColor.Red)
            {
                for (int j = 0; j < cardSets[i].cardNumber; j++)
                {
                    Card card = new Card(index, CardColor.Red, cardSets[i].cardType, cardPack);
                    cards.Add(card);
                    index++;
                }

            }

            else if (cardSets[i].cardColor == CardSetColor.Blue)
            {
                for (int j = 0; j < cardSets[i].cardNumber; j++)
                {
                    Card card = new Card(index, CardColor.Blue, cardSets[i].cardType, cardPack);
                    cards.Add(card);
                    index++;
                }

            }

            else if (cardSets[i].cardColor == CardSetColor.Green)
            {
                for (int j = 0; j < cardSets[i].cardNumber; j++)
                {
                    Card card = new Card(index, CardColor.Green, cardSets[i].cardType, cardPack);
                    cards.Add(card);
                    index++;
                }

            }

            else if (cardSets[i].cardColor == CardSetColor.Yellow)
            {
                for (int j = 0; j < cardSets[i].cardNumber; j++)
                {
                    Card card = new Card(index, CardColor.Yellow, cardSets[i].cardType, cardPack);
                    cards.Add(card);
                    index++;
                }

            }

            else
            {
                // Any other set color expands each count into four cards, one for each CardColor
                // value 0 to 3, so a count of 2 yields 8 cards and advances index by 8.
                for(int j=0; j < cardSets[i].cardNumber; j++)
                {
                    for(int h=0; h < 4; h++)
                    {
                        Card card = new Card(index, (CardColor)h, cardSets[i].cardType, cardPack);
                        cards.Add(card);
                        index++;
                    }
                }
            }

        }
    }

    public void Clear()
    {
        cards.Clear();
    }


}
