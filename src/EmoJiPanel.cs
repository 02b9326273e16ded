using UnityEngine;

/// <summary>
/// Its emoji buttons send OnEmoji with the emoji's id.
/// </summary>
public class EmoJiPanel : MonoBehaviour
{
    public void OnEmoji(string id)
    {
        DeckManager.instance.OnEmoji(DeckManager.instance.GetLocalPlayer().photonId, int.Parse(id));
        gameObject.SetActive(false);
        DeckManager.instance.emojiButton.gameObject.SetActive(true);
    }
}
