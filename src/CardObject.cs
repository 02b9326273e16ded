using UnityEngine;

/// <summary>
/// The visible card. It moves toward its target each frame, keeps its resting place in the hand,
/// and turns clicks on the local hand into selecting, playing or moving a card.
/// </summary>
public class CardObject : MonoBehaviour
{
    public SpriteRenderer cardImage;

    [HideInInspector]
    public Card cardData;
    [HideInInspector]
    public bool isPlayable;
    [HideInInspector]
    public bool isSellected;
    [HideInInspector]
    public Vector3 targetPos;
    [HideInInspector]
    public Quaternion targetRot = Quaternion.identity;
    [HideInInspector]
    public float speed = 1f;

    // How far a raised card stands out of the hand.
    const float raise = 0.4f;
    Vector3 lockPos;
    Quaternion lockRot = Quaternion.identity;

    void Update()
    {
        transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * speed);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, Time.deltaTime * speed);
    }

    public void SetPosition(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
    }

    public void SetTarget(Vector3 pos, Quaternion rot, float s)
    {
        targetPos = pos;
        SetTarget(rot, s);
    }

    public void SetTarget(Quaternion rot, float s)
    {
        targetRot = rot;
        speed = s;
    }

    public void LockPosition(Vector3 pos, Quaternion rot)
    {
        lockPos = pos;
        lockRot = rot;
    }

    /// <summary>
    /// Raises the card out of the hand along its own up.
    /// </summary>
    public void OnCard()
    {
        SetTarget(lockPos + lockRot * new Vector3(0, raise, 0), lockRot, speed);
    }

    public void OffCard()
    {
        SetTarget(lockPos, lockRot, speed);
    }

    public void ResetGame()
    {
        isPlayable = false;
        isSellected = false;
    }

    /// <summary>
    /// The first click selects a card of the local hand; a second click plays it when it is
    /// playable, else puts it back. A click on another card while one is selected moves the
    /// selected card beside it.
    /// </summary>
    void OnMouseUp()
    {
        if (cardData == null || cardData.cardStatus != CardStatus.OnPlayer || cardData.player == null || cardData.player.playerType != PlayerType.Local)
        {
            return;
        }
        Player player = cardData.player;
        if (isSellected)
        {
            if (isPlayable)
            {
                player.PlayerPlayCard(cardData);
            }
            else
            {
                isSellected = false;
                OffCard();
            }
            return;
        }
        foreach (Card c in player.cards)
        {
            if (c.cardObject != null && c.cardObject.isSellected)
            {
                player.SwipCard(c, cardData);
                return;
            }
        }
        isSellected = true;
        player.OnCard(cardData);
    }
}
