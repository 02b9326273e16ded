using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown while an online room fills; DeckManager fills the progress bar.
/// </summary>
public class WaitingWindow : MonoBehaviour
{
    public Image progress;
}
