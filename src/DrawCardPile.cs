/*
 * Holds the shared draw pile and drives drawing from it. Every frame, Update decides whether the
 * draw button is visible to the local player, and OnDrawButton repeats the same checks before it
 * acts. Shuffer reorders the pile from a seed. DrawCard moves the top card into a player's hand,
 * and spawns the card and refreshes suggestions only for local players.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawCardPile : MonoBehaviour
{

    public Animator anim;
    [HideInInspector]
    public Vector3 originalDrawCardPilePosition;
    [HideInInspector]
    public Quaternion originalDrawCardPileRotation;
    public Animator effectCardHighlight;

    [HideInInspector]
    public List<Card> cards = new List<Card>();

    /// <summary>
    /// The pile's starting position and rotation are captured once at startup, before anything can
    /// move the pile.
    /// </summary>
    private void Awake()
    {
        originalDrawCardPilePosition = transform.position;
        originalDrawCardPileRotation = transform.rotation;
    }

    private void Update()
    {
        if(DeckManager.instance != null)
        {
            if(DeckManager.instance.gameState == GameState.Playing)
            {
                if(cards.Count > 0)
                {
                    if (DeckManager.instance.activePlayer.playerType == PlayerType.Local && DeckManager.instance.activePlayer.playerState == PlayerState.InTurn)
                    {
                        // The button shows when the local player has not drawn this turn, or has
                        // drawn but is stacking or challenging. In every other state, including an
                        // empty pile or a game that is not playing, it is hidden.
                        if (DeckManager.instance.activePlayer.isDraw == false)
                        {
                            DeckManager.instance.drawButton.gameObject.SetActive(true);
                        }
                        else if(DeckManager.instance.activePlayer.isStack || DeckManager.instance.activePlayer.isChallenge)
                        {
                            DeckManager.instance.drawButton.gameObject.SetActive(true);
                        }
                        else{
                            DeckManager.instance.drawButton.gameObject.SetActive(false);
                        }

                    }

                    else
                    {
                        DeckManager.instance.drawButton.gameObject.SetActive(false);
                    }
                }

                else
                {
                    DeckManager.instance.drawButton.gameObject.SetActive(false);
                }

            }
            else
            {
                DeckManager.instance.drawButton.gameObject.SetActive(false);
            }
        }

        // In the tutorial this runs after the block above every frame, so skip, draw and
        // challenge buttons stay hidden.
        if (DeckManager.instance != null && !ApiManager.instance.IsTutorialPassed())
        {
            DeckManager.instance.skipButton.gameObject.SetActive(false);
            DeckManager.instance.drawButton.gameObject.SetActive(false);
            DeckManager.instance.challengeButton.gameObject.SetActive(false);
        }
    }

    public void CheckHightlight(){

    }

    public void Shuffer(int seed){
        // Seeding first makes the swaps repeatable, so the same seed applied to the same starting
        // order always gives the same pile.
        Random.seed = seed;
        for (int i = 0; i < cards.Count; i++)
        {
            Card temp = cards[i];
            // Each position is swapped with a position anywhere in the list, which may be the
            // position itself.
            int randomIndex = Random.Range(0, cards.Count);
            cards[i] = cards[randomIndex];
            cards[randomIndex] = temp;
        }
    }

    public void OnDrawButton()
    {
        if (cards.Count > 0)
        {
            if (DeckManager.instance.activePlayer.playerType == PlayerType.Local && DeckManager.instance.activePlayer.playerState == PlayerState.InTurn)
            {
                // A first draw goes through the player. A further draw while stacking or
                // challenging is routed through DeckManager.OnDraw with the player's photonId.
                if (DeckManager.instance.activePlayer.isDraw == false)
                {
                    DeckManager.instance.activePlayer.PlayerDrawCard();
                }
                else if(DeckManager.instance.activePlayer.isStack || DeckManager.instance.activePlayer.isChallenge)
                {
                    DeckManager.instance.OnDraw(DeckManager.instance.activePlayer.photonId);
                }

            }

        }
    }

    public Card DrawCard(Player p){
        // An empty pile returns null without marking the player as having drawn.
        if(cards.Count < 1)
        {
            return null;
        }
        p.isDraw = true;
        SoundManager.instance.PlaySoundName("Card_Draw", false);
        anim.Play("Active", 0);
        // Index 0 is treated as the top of the pile.
        Card card = cards[0];
        p.cards.Add(card);
        cards.Remove(card);
        card.player = p;
        card.cardObject.transform.parent = p.transform;
        // The card starts 1.5 units in front of the pile on z, and then ArrangeCard lays out the
        // whole hand.
        card.cardObject.transform.position = transform.position + new Vector3(0,0,-1.5f);
        if(p.playerType == PlayerType.Local){
            card.SpawnCard();
        }
        p.ArrangeCard(false);
        if(p.playerType == PlayerType.Local){
            p.SuggestionCards();
        }
        return card;
    }
}
