/*
 * Shows a confirmation message and keeps an optional string; OK notifies buttonClickDelegate
 * subscribers and then closes, while Close destroys the panel without notifying.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPanel : MonoBehaviour
{

    public Text description;
    [HideInInspector]
    public string variable;


    public delegate void OnButtonClickDelegate();
    public event OnButtonClickDelegate buttonClickDelegate;

    public void Load(string text, string v = "")
    {
        description.text = text;
        variable = v;
    }

    public void OnOkClick(){
        SoundManager.instance.PlaySoundName("Button_Press", false);
        // The event is invoked directly, so a subscriber must be attached before OK is clicked.
        buttonClickDelegate();
        Close();
    }

    public void Close()
    {
        SoundManager.instance.PlaySoundName("Button_Press", false);
        Destroy(this.gameObject);
    }
}
