// Engine stand-in (not Unity): UI components as plain values, and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
    }

    public class Mask : MonoBehaviour { }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
        public float horizontalNormalizedPosition { get; set; }
    }

    /// <summary>
    /// This stub fixes the range at 0 to 1 and has no onValueChanged; Unity's Slider clamps to its
    /// settable minValue and maxValue and raises onValueChanged on a change.
    /// </summary>
    public class Slider : Selectable
    {
        float sliderValue;

        /// <summary>Kept between the slider's minimum 0 and maximum 1.</summary>
        public float value { get { return sliderValue; } set { sliderValue = System.Math.Clamp(value, 0f, 1f); } }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
        public bool isFocused { get; set; }
    }
}
