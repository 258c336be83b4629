// Stands in for the Unity engine: the uGUI components as data holders with their events; text size is estimated, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, this stub's SetVerticesDirty has an empty body, so nothing is queued for a
    /// mesh rebuild and no mesh effect ever runs on its own.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public sealed class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; internal set; }
    }

    public struct UIVertex
    {
        public Vector3 position, normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0, uv1;
        public static UIVertex simpleVert = new UIVertex { normal = new Vector3(0, 0, -1), tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
    }
}

namespace UnityEngine.UI
{
    [Serializable] public class FontData { }

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        float m_FillAmount = 1;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Clamp(value, 0f, 1f); } }
        public bool fillCenter { get; set; } = true;
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
    }

    /// <summary>
    /// Label. With no font to lay out, sizes are estimated: half an em for a narrow character, a full em for a wide
    /// (CJK) one, lines of fontSize * lineSpacing, wrapped at the rect width when horizontalOverflow is Wrap.
    /// </summary>
    public class Text : MaskableGraphic
    {
        string m_Text = "";
        readonly TextGenerator m_Generator = new TextGenerator();
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public float lineSpacing { get; set; } = 1;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;

        string[] Lines { get { return m_Text.Length == 0 ? new string[0] : (supportRichText ? Regex.Replace(m_Text, "<[^>]*>", "") : m_Text).Split('\n'); } }
        static float LineWidth(string line, int size) { return line.Sum(c => c < 0x1100 ? .5f : 1f) * size; }
        float RectWidth { get { return rectTransform != null ? rectTransform.rect.width : 0; } }
        float Height(int size, float width)
        {
            bool wrap = horizontalOverflow == HorizontalWrapMode.Wrap && width > 0;
            return Lines.Sum(l => wrap ? Math.Max(1, (int)Math.Ceiling(LineWidth(l, size) / width)) : 1) * size * lineSpacing;
        }
        public virtual float preferredHeight { get { return Height(fontSize, RectWidth); } }

        /// <summary>Its fontSizeUsedForBestFit is the largest size from resizeTextMaxSize down whose text fits the rect's height.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                int size = fontSize;
                if (resizeTextForBestFit)
                {
                    float h = rectTransform != null ? rectTransform.rect.height : 0;
                    for (size = resizeTextMaxSize; size > resizeTextMinSize && Height(size, RectWidth) > h; size--) { }
                }
                m_Generator.fontSizeUsedForBestFit = size;
                return m_Generator;
            }
        }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = new Color(.96f, .96f, .96f, 1), pressedColor = new Color(.78f, .78f, .78f, 1),
                    disabledColor = new Color(.78f, .78f, .78f, .5f), colorMultiplier = 1, fadeDuration = .1f
                };
            }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger { get; set; } = "Normal";
        public string highlightedTrigger { get; set; } = "Highlighted";
        public string pressedTrigger { get; set; } = "Pressed";
        public string disabledTrigger { get; set; } = "Disabled";
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public AnimationTriggers animationTriggers { get; set; } = new AnimationTriggers();
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
        /// <summary>
        /// Returns only the interactable flag, unlike Unity, where a parent CanvasGroup that
        /// disallows interaction also makes this false.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
    }

    /// <summary>A click on an active, interactable button invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// The eventData argument is ignored here, so a click with any pointer button invokes
        /// onClick, unlike Unity, which reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        /// <summary>
        /// This stub has only the event and no isOn property, unlike Unity's Toggle, whose isOn
        /// setter invokes onValueChanged when the state changes.
        /// </summary>
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
    }

    /// <summary>Setting a new value invokes onValueChanged with it.</summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        /// <summary>
        /// This stub has no value property, unlike Unity's Slider, whose value setter clamps the
        /// value and invokes onValueChanged, so nothing here raises the event except a direct
        /// Invoke.
        /// </summary>
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
    }

    /// <summary>Setting a new value invokes onValueChanged with it.</summary>
    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        /// <summary>
        /// This stub has no value property, unlike Unity's Scrollbar, whose value setter invokes
        /// onValueChanged, so only a direct Invoke raises the event.
        /// </summary>
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
    }

    /// <summary>Setting a new text invokes onValueChanged (also reached as the obsolete onValueChange) with it.</summary>
    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string m_Text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        [Obsolete("onValueChange has been renamed to onValueChanged")]
        public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }
        public string text { get { return m_Text; } set { value = value ?? ""; if (m_Text != value) { m_Text = value; onValueChanged.Invoke(value); } } }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
        public virtual void ModifyMesh(Mesh mesh) { }
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, .5f);
        /// <summary>
        /// Empty in this stub, unlike Unity, where Shadow adds offset copies of the vertices in
        /// effectColor; Outline inherits this and so also leaves the mesh as it is.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow { }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None, TwoD, ThreeD, All }
        [SerializeField] LayerMask m_BlockingMask;
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float referencePixelsPerUnit { get; set; } = 100;
    }

    /// <summary>UI mesh under construction: vertices and triangle indices, read from and written to a Mesh.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }
        public VertexHelper(Mesh m)
        {
            var p = m.vertices; var c = m.colors32; var u0 = m.uv; var u1 = m.uv2; var n = m.normals; var t = m.tangents;
            for (int i = 0; i < p.Length; i++)
            {
                var v = UIVertex.simpleVert;
                v.position = p[i];
                if (i < c.Length) v.color = c[i];
                if (i < u0.Length) v.uv0 = u0[i];
                if (i < u1.Length) v.uv1 = u1[i];
                if (i < n.Length) v.normal = n[i];
                if (i < t.Length) v.tangent = t[i];
                m_Verts.Add(v);
            }
            m_Indices.AddRange(m.triangles);
        }

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void Dispose() { Clear(); }

        /// <summary>Appends a triangle list: every three vertices form one triangle.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = m_Verts.Count;
            m_Verts.AddRange(verts);
            m_Indices.AddRange(Enumerable.Range(start, verts.Count));
        }

        /// <summary>Replaces the stream's content with one vertex per triangle corner.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Indices.Select(i => m_Verts[i]));
        }

        /// <summary>
        /// Unlike Unity, this stub does not throw when the helper holds 65000 or more vertices, and
        /// it writes only uv0 and uv1.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.vertices = m_Verts.Select(v => v.position).ToArray();
            mesh.colors32 = m_Verts.Select(v => v.color).ToArray();
            mesh.uv = m_Verts.Select(v => v.uv0).ToArray();
            mesh.uv2 = m_Verts.Select(v => v.uv1).ToArray();
            mesh.normals = m_Verts.Select(v => v.normal).ToArray();
            mesh.tangents = m_Verts.Select(v => v.tangent).ToArray();
            mesh.triangles = m_Indices.ToArray();
        }
    }
}
