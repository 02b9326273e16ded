/*
 * Plays the button-press sound, then destroys the whole notification object.
 */
using UnityEngine;

public class NotificationPanel : MonoBehaviour
{
    public void Close()
    {
        SoundManager.instance.PlaySoundName("Button_Press", false);
        Destroy(this.gameObject);
    }
}
