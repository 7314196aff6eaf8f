// Stand-in for Unity's transforms, maths types, particles and UI (not Unity itself): values and
// layout the game's scripts read, with nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            // Adds only the parent's position, so parent scale has no effect here; Unity also
            // applies the parent's rotation and scale.
            get { return _parent == null ? _localPosition : _parent.position + _localPosition; }
            set { _localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent { get { return _parent; } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }

        /// <summary>
        /// Keeps localPosition, so the world position moves with the new parent; Unity's
        /// SetParent(p) keeps the world position by default.
        /// </summary>
        public void SetParent(Transform p)
        {
            var was = gameObject.activeInHierarchy;
            Detach();
            if (p == null) Engine.Roots.Add(gameObject);
            else Attach(p);
            if (was != gameObject.activeInHierarchy) gameObject.Activate(!was);
        }

        internal void Attach(Transform p)
        {
            Engine.Roots.Remove(gameObject);
            _parent = p;
            p.Children.Add(this);
        }

        internal void Detach()
        {
            if (_parent != null) _parent.Children.Remove(this);
            _parent = null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// x and y are always 0 here, while Unity offsets them by the pivot (by default half the
        /// size, negated).
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }

        public static Color Lerp(Color x, Color y, float t)
        {
            return new Color(Mathf.Lerp(x.r, y.r, t), Mathf.Lerp(x.g, y.g, t), Mathf.Lerp(x.b, y.b, t), Mathf.Lerp(x.a, y.a, t));
        }

        /// <summary>
        /// Gives #RRGGBB in hex without alpha, unlike Unity, which prints RGBA(...) with decimal
        /// components.
        /// </summary>
        public override string ToString()
        {
            return "#" + string.Concat(new[] { r, g, b }.Select(c => ((int)Math.Round(c * 255)).ToString("X2")));
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient _startColor = Color.white, _lifetimeColor = Color.white;

        public MainModule main { get { return new MainModule { System = this }; } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { System = this }; } }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient { color = c }; }
        }

        public struct MainModule
        {
            internal ParticleSystem System;
            public MinMaxGradient startColor { get { return System._startColor; } set { System._startColor = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem System;
            public MinMaxGradient color { get { return System._lifetimeColor; } set { System._lifetimeColor = value; } }
        }
    }

    public class CanvasRenderer : Component
    {
        [SerializeField] private float _alpha = 1f;
        public float GetAlpha() { return _alpha; }
        public void SetAlpha(float alpha) { _alpha = alpha; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void Invoke()
        {
            foreach (var call in _listeners.ToArray())
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        private bool _pressed;

        /// <summary>
        /// Unlike Unity, the interactable flag is not checked, and the pointer handlers below
        /// ignore which button was used.
        /// </summary>
        protected bool IsPressed() { return _pressed && IsActive(); }
        public virtual void OnPointerDown(PointerEventData eventData) { _pressed = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { _pressed = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        private readonly ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return _onClick; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) _onClick.Invoke();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public Vector2 normalizedPosition;
    }

    /// <summary>Places its active children in rows of constraintCount cells, downward from its origin.</summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public int constraintCount = 1;
        public Vector2 cellSize = new Vector2(100, 100);

        /// <summary>
        /// Sets only localPosition from the child's index. Unity also applies padding, spacing,
        /// start corner and alignment, and its column count is flexible by default.
        /// </summary>
        private void LateUpdate()
        {
            var i = 0;
            foreach (var child in transform.Children.Where(c => c.gameObject.activeSelf))
            {
                child.localPosition = new Vector3(i % constraintCount * cellSize.x, -(i / constraintCount) * cellSize.y, 0);
                i++;
            }
        }
    }
}
