// Stand-in for Unity's engine (UnityEngine, UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): rect transforms laid out in canvas units (an overlay canvas puts them in
// screen pixels), UI elements that hold their state, and events that call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UI types: events call each listener whose UnityEngine.Object target is
    /// still alive; rect transforms set their local position from anchors, pivot and the parent
    /// rect; and controls raise their change events only when a setter changes the stored value.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Listeners.Add(call); }

        /// <summary>A listener on a destroyed object is not called.</summary>
        internal static bool Live(Delegate call)
        {
            Object target = call.Target as Object;
            return ReferenceEquals(target, null) || target != null;
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
            {
                if (Live(call))
                {
                    call();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Listeners.ToArray())
            {
                if (UnityEvent.Live(call))
                {
                    call(arg0);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public Vector2 position;
        public InputButton button;
        public Camera pressEventCamera;
    }
}

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
    }

    /// <summary>A rect inside its parent's rect, placed by anchors, pivot, position and size.</summary>
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition = Vector2.zero;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; Layout(); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; Layout(); } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; Layout(); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; Layout(); } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; Layout(); } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Scale(offset, Vector2.one - m_Pivot);
                Layout();
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Scale(offset, m_Pivot);
                Layout();
            }
        }

        private static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

        private Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p == null ? new Rect(0, 0, Screen.width, Screen.height) : p.rect;
            }
        }

        /// <summary>The rect in local units, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect;
                Vector2 size = Scale(m_AnchorMax - m_AnchorMin, parentRect.size) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// Only this transform is re-placed, and only when one of its own properties is set; Unity
        /// also moves and resizes child rects when a parent's size changes, but a child here keeps
        /// its old local position.
        /// </summary>
        private void Layout()
        {
            Rect parentRect = ParentRect;
            Vector2 anchor = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            Vector2 reference = parentRect.position + Scale(parentRect.size, anchor);
            localPosition = new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, localPosition.z);
        }

        /// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen pixels to the rect's local plane; without a camera the screen is the canvas.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                Vector3 plane = rect.position;
                Vector3 camPoint = cam.WorldToScreenPoint(plane);
                // A pixel of offset from the rect's projected position counts as one world unit in
                // this stub, and the result is always true; Unity instead casts a ray from the
                // camera through the screen point onto the rect's plane, and returns false when
                // the ray misses that plane.
                world = plane + new Vector3(screenPoint.x - camPoint.x, screenPoint.y - camPoint.y, 0);
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f)
                };
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        [SerializeField] private int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                int clamped = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (clamped != m_Value)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(m_Value);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] private float m_Value;

        /// <summary>Between 0 and 1; a change calls onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                // The range is fixed at 0 to 1 here; Unity's Slider has minValue and maxValue,
                // which default to 0 and 1, and a wholeNumbers option, and it clamps to those.
                float clamped = Mathf.Clamp01(value);
                if (clamped != m_Value)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(m_Value);
                }
            }
        }
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value != m_IsOn)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(m_IsOn);
                }
            }
        }
    }

    /// <summary>Holds the typed text; the event system calls onEndEdit when the user ends an edit.</summary>
    public class InputField : Selectable
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}
