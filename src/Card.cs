/*
 * Card data for one playing card, plus the code that builds its on-screen object. SpawnCard and
 * SpawnBack swap the visual between the face and back prefabs taken from DeckManager.instance.
 * They carry over the old object's position, rotation, motion target and speed, so a card that is
 * moving keeps going after the swap. The Card and its CardObject point at each other through
 * cardObject and cardData. LockPosition, OffCard and Reset forward to that object.
 */
using UnityEngine;

public class Card
{
    public CardColor cardColor = CardColor.None;
    public CardType cardType = CardType.None;
    public CardPack cardPack;
    public CardStatus cardStatus = CardStatus.None;
    public int id;
    public Player player;

    public CardObject cardObject;
    [HideInInspector]
    public bool isBack = false;

    public Card(int n, CardColor c, CardType t, CardPack p)
    {
        this.id = n;
        this.cardColor = c;
        this.cardType = t;
        this.cardPack = p;
    }

    public void SpawnCard()
    {
        Quaternion rot = Quaternion.identity;
        Vector3 pos = Vector3.zero;
        Quaternion targetRot = Quaternion.identity;
        Vector3 targetPos = Vector3.zero;
        float speed = 1f;
        // When no object exists yet, the new one starts at the origin with identity rotation and
        // speed 1.
        if (cardObject != null)
        {
            rot = cardObject.transform.rotation;
            pos = cardObject.transform.position;
            targetRot = cardObject.targetRot;
            targetPos = cardObject.targetPos;
            speed = cardObject.speed;
            // The old object is destroyed only after its state has been copied out.
            GameObject.Destroy(cardObject.gameObject);
        }
        isBack = false;
        GameObject g = GameObject.Instantiate(DeckManager.instance.cardFrontPrefab);
        g.name = "CardObject_" + cardType.ToString() + "_" + cardColor.ToString();
        cardObject = g.GetComponent<CardObject>();

        // Cards held by a non-local player get their 2D collider disabled, so they take no
        // collider-based input on this client; a card with no player keeps its collider.
        if (
            player != null &&
            player.playerType != PlayerType.Local
            )
        {
            cardObject.gameObject.GetComponent<BoxCollider2D>().enabled = false;
        }
        // The path is built from enum names, for example CardSprite/Card_<pack>_<color>_<type>.
        cardObject.cardImage.sprite = Resources.Load<Sprite>
        ("CardSprite/Card_" + cardPack.ToString() + "_" + cardColor.ToString() + "_" + cardType.ToString());
        cardObject.cardData = this;
        cardObject.SetPosition(pos,rot);
        cardObject.SetTarget(targetPos, targetRot, speed);
    }

    public void SpawnBack()
    {
        Quaternion rot = Quaternion.identity;
        Vector3 pos = Vector3.zero;
        Quaternion targetRot = Quaternion.identity;
        Vector3 targetPos = Vector3.zero;
        float speed = 1f;
        if (cardObject != null)
        {
            rot = cardObject.transform.rotation;
            pos = cardObject.transform.position;
            targetRot = cardObject.targetRot;
            targetPos = cardObject.targetPos;
            speed = cardObject.speed;
            GameObject.Destroy(cardObject.gameObject);
        }
        isBack = true;
        // Unlike SpawnCard, this skips the sprite lookup and the collider rule.
        GameObject g = GameObject.Instantiate(DeckManager.instance.cardBackPrefab);
        g.name = "CardObject_" + cardType.ToString() + "_" + cardColor.ToString();
        cardObject = g.GetComponent<CardObject>();

        cardObject.cardData = this;
        cardObject.SetPosition(pos, rot);
        cardObject.SetTarget(targetPos, targetRot, speed);
    }

    public void SetColor(CardColor color)
    {
        // Adds the chosen color as a fourth path segment after the card's own color; cardObject
        // must already exist.
        cardObject.cardImage.sprite = Resources.Load<Sprite>
        ("CardSprite/Card_" + cardPack.ToString() + "_" + cardColor.ToString() + "_" + cardType.ToString() + "_" + color.ToString());
    }

    public void LockPosition(Vector3 pos, Quaternion rot)
    {
        if (cardObject != null)
        {
            cardObject.LockPosition(pos, rot);
        }
        // Status becomes OnPlayer even when there is no object to move.
        cardStatus = CardStatus.OnPlayer;
    }

    public void OffCard()
    {
        if (cardObject != null)
        {
            cardObject.OffCard();
        }
    }

    public void Reset()
    {
        player = null;
        cardStatus = CardStatus.OnDeck;
        // Unlike the other methods, this uses cardObject without a null check, so the card must
        // have been spawned first.
        cardObject.ResetGame();
    }
}

[System.Serializable]
public class CardSet
{
    /// <summary>
    /// Inspector-editable entry whose count defaults to 1.
    /// </summary>
    public CardSetColor cardColor = CardSetColor.None;
    public CardType cardType = CardType.None;
    public int cardNumber = 1;
}
