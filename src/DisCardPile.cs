/*
 * Holds the discard pile's cards and top card; PlayCard plays the "Active" animation on layer 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisCardPile : MonoBehaviour
{
    public Animator anim;
    public Transform anchor;

    [HideInInspector]
    public List<Card> cards = new List<Card>();
    [HideInInspector]
    public Card activeCard;

    public void PlayCard()
    {
        anim.Play("Active", 0);
    }
}
