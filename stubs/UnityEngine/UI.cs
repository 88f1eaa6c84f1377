// Stand-in for Unity UI: graphics keep their values, Button.onClick and Toggle.onValueChanged call their
// listeners (a tap on a button is a call of the handler the scene would wire), mesh effects get an empty mesh.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public void SetVerticesDirty() { }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public TextAnchor alignment;
        public int fontSize = 14;
        public int resizeTextMinSize = 10;
        public bool resizeTextForBestFit;
        public TextGenerator cachedTextGenerator { get; } = new TextGenerator();
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { fontSize = fontSize, resizeTextMinSize = resizeTextMinSize };
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool value;
        public bool isOn
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public float decelerationRate = 0.135f;
        public Vector2 velocity;
        public bool horizontal = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
    }

    public class RectMask2D : Behaviour { }

    public abstract class BaseMeshEffect : Behaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        protected bool IsActive() => isActiveAndEnabled;
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);
        public override void ModifyMesh(VertexHelper vh) { }

        /// <summary>Appends a copy of the vertices in [start, end), moved by (x, y) and coloured.</summary>
        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end && i < verts.Count; i++)
            {
                var v = verts[i];
                v.position = v.position + new Vector3(x, y, 0);
                v.color = color;
                verts.Add(v);
            }
        }
    }

    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(verts); }
        public void Clear() => verts.Clear();
        public void AddUIVertexTriangleStream(List<UIVertex> stream) => verts.AddRange(stream);
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        static byte B(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255);
    }

    public class TextGenerationSettings
    {
        public int fontSize;
        public int resizeTextMinSize;
    }

    public class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; private set; }
        public void Invalidate() => fontSizeUsedForBestFit = 0;
        public bool Populate(string str, TextGenerationSettings settings)
        {
            fontSizeUsedForBestFit = settings.fontSize;
            return true;
        }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : 5;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
