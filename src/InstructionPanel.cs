/*
 * Loads a tutorial step's sprite by number; closing plays the button sound and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one step of the tutorial.
/// </summary>
public class InstructionPanel : MonoBehaviour
{
    public Image image;

    public void Load(int n)
    {
        // For n = 3 this loads Instruction/Instruction_3; a missing sprite leaves the image empty.
        image.sprite = Resources.Load<Sprite>("Instruction/Instruction_" + n.ToString());
    }

    public void Close()
    {
        SoundManager.instance.PlaySoundName("Button_Press", false);
        Destroy(this.gameObject);
    }
}
