// Stand-in for the Unity engine: UnityEngine.UI components (state and events only, nothing drawn; a plain vertical layout).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour { }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class ToggleGroup : UIBehaviour { }

    /// <summary>Setting isOn to a new value calls onValueChanged. Turning on a toggle of an active group
    /// first turns the group's other (active) toggles off, then its own event fires.</summary>
    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                // Turning a toggle off here only looks at FindObjectsOfType results, and
                // ToggleGroup has no allowSwitchOff, so the last toggle of a group can go off. In
                // Unity, a group with allowSwitchOff false (the default) keeps that toggle on.
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null && group.isActiveAndEnabled && isActiveAndEnabled)
                    foreach (Toggle other in FindObjectsOfType<Toggle>())
                        if (other != this && other.group == group && other.m_IsOn) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>value in 0..1; a change calls onValueChanged and moves the ScrollRects it is the vertical scrollbar of.</summary>
    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
                foreach (ScrollRect sr in FindObjectsOfType<ScrollRect>())
                    if (sr.verticalScrollbar == this) sr.verticalNormalizedPosition = value;
            }
        }
    }

    /// <summary>normalizedPosition in 0..1 ((0,1) is the top left); a change calls onValueChanged and sets the vertical scrollbar.</summary>
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0, 1);
        [SerializeField] Scrollbar m_VerticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }

        /// <summary>
        /// This value is stored as given, with no content or viewport behind it, unlike Unity's
        /// ScrollRect, which computes it from its content's bounds.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (m_NormalizedPosition.x == value.x && m_NormalizedPosition.y == value.y) return;
                m_NormalizedPosition = value;
                onValueChanged.Invoke(value);
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = value.y;
            }
        }
        public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
        public float spacing;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Stacks the active children of the layout group on layoutRoot from its top, each at its own height, spacing apart.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            // Only a VerticalLayoutGroup on layoutRoot itself is applied, with no padding,
            // alignment or child sizing, and nested groups are not rebuilt, unlike Unity, which
            // rebuilds every layout component under the root.
            if (layoutRoot == null) return;
            var group = layoutRoot.GetComponent<VerticalLayoutGroup>();
            if (group == null) return;
            float y = 0;
            foreach (Transform child in layoutRoot)
            {
                if (!(child is RectTransform rt) || !rt.gameObject.activeSelf) continue;
                Vector2 size = rt.sizeDelta;
                rt.anchoredPosition = new Vector2(rt.pivot.x * size.x, -(y + (1 - rt.pivot.y) * size.y));
                y += size.y + group.spacing;
            }
        }
    }
}
