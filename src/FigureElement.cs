/*
 * Represents one cell of a figure view: its Image's enabled flag is the cell's visibility, and
 * delayed tweens drive its scale and named animation clips.
 */
using UnityEngine;
using UnityEngine.UI;

public class FigureElement : ExtMonoBeh {
    private Image _icon;
    private Transform _self;
    private Animation _anims;

    private void Awake() {
        _icon = GetComponent<Image>();
        if (_icon == null) {
            // Falls back to a child Image when the object has none of its own.
            _icon = GetComponentInChildren<Image>();
        }

        _anims = GetComponentInChildren<Animation>();
        _self = transform;
    }

    public bool Vis {
        get { return _icon.enabled; }
        set { _icon.enabled = value; }
    }

    public Vector2 ScreenPos() {
        // Projects through Camera.main, so a main camera must exist.
        return RectTransformUtility.WorldToScreenPoint(Camera.main, _self.position);
    }

    public Vector2 LocalPos() {
        return _self.localPosition;
    }

    public void SetSprite(Sprite crystal) {
        _icon.sprite = crystal;
    }

    public void PlayDragAnim() {
        _icon.transform.localScale = new Vector3(0.77f, 0.77f, 0.77f);
    }

    /// <summary>
    /// The cell is shrunk to drag scale first, and the "cell_up" clip plays after the delay.
    /// </summary>
    public void PlayDropAnim(float delay) {
        PlayDragAnim();

        if (_anims != null) {
            new TweenWait(delay, delegate { _anims.Play("cell_up"); }).DoAlive();
        }
    }

    public void PlayHideAnim(float delay) {
        if (_anims != null) {
            new TweenWait(delay, delegate { _anims.Play("cell_leave"); }).DoAlive();

            // Visibility switches off only after the leave clip has finished; without an Animation
            // component the cell stays visible.
            new TweenWait(delay + _anims.GetClip("cell_leave").length, delegate { Vis = false; }).DoAlive();
        }
    }
}
