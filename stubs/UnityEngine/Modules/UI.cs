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
        public void Select() { }
    }
    public class Button : Selectable { public Events.UnityEvent onClick = new Events.UnityEvent(); }
    public class Toggle : Selectable { public bool isOn; }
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
