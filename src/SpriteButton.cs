/*
 * Sends a mouse release on this object to eventObject through SendMessage, passing method and
 * variable, unless the pointer is over a UI element at that moment.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SpriteButton : MonoBehaviour
{
    public GameObject eventObject;
    public string method = string.Empty;
    public string variable = string.Empty;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnMouseUp()
    {
        // A UI element lying over the sprite takes the click, and the sprite ignores it.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        else
        {
            eventObject.SendMessage(method, variable);
        }
    }
}
