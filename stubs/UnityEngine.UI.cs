// Stand-in for the Unity engine's UI, Events and EventSystems parts (and the editor's call that
// wires an event to a method, which a scene file holds in Unity): no registry serves them. The host
// clicks through Engine.Click; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public MonoBehaviour target;
        public string methodName;
    }

    /// <summary>Persistent calls are copied with the object that holds them, pointing at the copies; listeners are not.</summary>
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.Where(c => c.target != null).ToList())
            {
                Engine.Call(call.target, call.methodName);
            }
            foreach (UnityAction listener in listeners.ToList())
            {
                listener();
            }
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) =>
            unityEvent.m_PersistentCalls.Add(new UnityEngine.Events.PersistentCall { target = (UnityEngine.MonoBehaviour)call.Target, methodName = call.Method.Name });
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current = new EventSystem();
        /// <summary>True while the click being handled landed on a UI object.</summary>
        public bool IsPointerOverGameObject() => Engine.pointerOverUI;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public FontStyle fontStyle;
    }

    public class Button : UIBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                onClick.Invoke();
            }
        }
    }
}
