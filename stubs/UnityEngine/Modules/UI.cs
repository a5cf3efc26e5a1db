// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events (plain: stores what is set; texts are what the start prints).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public class UnityEvent
    {
        public List<UnityAction> allListeners = new List<UnityAction>();
        public void AddListener(UnityAction _call) { allListeners.Add(_call); }
        public void Invoke() { foreach (UnityAction a in allListeners.ToArray()) a(); }
    }
    public delegate void UnityAction<T0>(T0 _arg0);
    public class UnityEvent<T0>
    {
        public List<UnityAction<T0>> allListeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> _call) { allListeners.Add(_call); }
        public void Invoke(T0 _arg0) { foreach (UnityAction<T0> a in allListeners.ToArray()) a(_arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
    public class RawImage : Graphic { public Texture texture; }
    public class Text : Graphic { public string text = ""; }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public static Selectable selected;
        public void Select() { selected = this; }
        // HOST: the pointer clicks this element (the start's <click NAME>); it becomes the selected one.
        public virtual void Click() { Select(); }
    }
    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        /// <summary>
        /// Runs onClick even when interactable is false, unlike Unity's Button, which ignores such
        /// clicks.
        /// </summary>
        public override void Click() { base.Click(); onClick.Invoke(); }
    }
    public class Toggle : Selectable
    {
        public bool isOn;
        public override void Click() { base.Click(); isOn = !isOn; }
    }
    /// <summary>
    /// Value is stored unclamped, unlike Unity, which clamps it to the slider's range.
    /// </summary>
    public class Slider : Selectable { public float value; }
    public class InputField : Selectable { }

    public class HorizontalLayoutGroup : Behaviour { public float spacing; }
    public class GridLayoutGroup : Behaviour { public Vector2 cellSize; }
    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}
