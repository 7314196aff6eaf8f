using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Calls back once when its time is up.
/// </summary>
class TweenWait : Tween {
    private UnityAction<GameObject> _action;
    private readonly GameObject _arg;

    public TweenWait(float tm, UnityAction<GameObject> action, GameObject arg = null) : base(tm) {
        _action = action;
        _arg = arg;
    }

    public override void DoUpdate(float dt) {
        base.DoUpdate(dt);
        if (IsDone && _action != null) {
            UnityAction<GameObject> action = _action;
            _action = null;
            action(_arg);
        }
    }
}

/// <summary>
/// Fades a group, or a graphic through its CanvasRenderer, from its alpha when it comes alive.
/// </summary>
class TweenFade : Tween {
    private readonly CanvasGroup _group;
    private readonly CanvasRenderer _renderer;
    private readonly float _to;
    private float _from;

    public TweenFade(float tm, CanvasGroup group, float alpha) : base(tm) {
        _group = group;
        _to = alpha;
    }

    public TweenFade(float tm, Graphic graphic, float alpha) : base(tm) {
        _renderer = graphic.canvasRenderer;
        _to = alpha;
    }

    public override void DoAlive() {
        base.DoAlive();
        _from = _group != null ? _group.alpha : _renderer.GetAlpha();
    }

    public override void DoUpdate(float dt) {
        base.DoUpdate(dt);
        float alpha = Mathf.Lerp(_from, _to, 1 - Timer / Duration);
        if (_group != null) {
            _group.alpha = alpha;
        } else {
            _renderer.SetAlpha(alpha);
        }
    }
}

/// <summary>
/// Blends a graphic's colour from its colour when it comes alive.
/// </summary>
class TweenColor : Tween {
    private readonly Graphic _graphic;
    private readonly Color _to;
    private Color _from;

    public TweenColor(float tm, Graphic graphic, Color color) : base(tm) {
        _graphic = graphic;
        _to = color;
    }

    public override void DoAlive() {
        base.DoAlive();
        _from = _graphic.color;
    }

    public override void DoUpdate(float dt) {
        base.DoUpdate(dt);
        _graphic.color = Color.Lerp(_from, _to, 1 - Timer / Duration);
    }
}
