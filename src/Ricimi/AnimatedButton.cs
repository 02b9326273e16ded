using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/* This script "fakes" the button behaviour of the UI button by sending
  an "onClick" message once the press animation is completed. The animation
  is specified in the Animator by a specific Animator parameter */
namespace Ricimi
{
    public class AnimatedButton : UIBehaviour, IPointerDownHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private Animator m_animator;
        public bool interactable = true;
        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        protected override void Start()
        {
            base.Start();
            // The object needs an Animator with a "Pressed" trigger parameter.
            m_animator = GetComponent<Animator>();
        }

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            // Assigning replaces the whole event, including any listeners set in the Inspector.
            set { m_OnClick = value; }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // If this button is touched or clicked with the left
            // mouse button then send an OnClick message at the end
            // of the animation, which is specified in the animator
            // via the "Pressed" parameter.
            if (eventData.button != PointerEventData.InputButton.Left || !interactable)
            {
                return;
            }

            Press();
        }

        private void Press()
        {
            if (!IsActive())
                return;

            m_animator.SetTrigger("Pressed");
            // Call the "InvokeOnClickAction" function once the pressed animation
            // has finished playing.
            Invoke("InvokeOnClickAction", 0.1f);
        }

        private void InvokeOnClickAction()
        {
            m_OnClick.Invoke();
        }
    }
}
