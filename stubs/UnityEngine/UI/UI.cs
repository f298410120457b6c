// Stand-in for the Unity engine's UI package (UnityEngine.UI: Graphic, Text, Image, RawImage, Button...);
// not the real engine. Values are held, nothing is drawn; a Button hears clicks through OnPointerClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        /// <summary>The object's RectTransform (made one on first use if it has a plain Transform).</summary>
        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                return rt != null ? rt : gameObject.AddComponent<RectTransform>();
            }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
    }

    public class Image : MaskableGraphic { }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return mOnClick; } }

        /// <summary>A clone made by Instantiate starts without the listeners added at run time.</summary>
        internal override void ResetEngineState()
        {
            base.ResetEngineState();
            mOnClick = new ButtonClickedEvent();
        }

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !interactable) return;
            mOnClick.Invoke();
        }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
