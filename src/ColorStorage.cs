/*
 * Holds a color palette and, when the object has a Graphic, tints it: a random palette color on
 * Awake, a chosen color set at once, or a chosen color reached through a tween.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ColorStorage : ExtMonoBeh {
    [SerializeField] private Color[] _colors;

    private Graphic _img;

    private void Awake() {
        _img = GetComponent<Graphic>();

        if (_img != null && _colors.Length > 0) {
            _img.color = _colors[Random.Range(0, _colors.Length)];
        }
    }

    /// <summary>
    /// There is no range check here, so callers must pass an index inside the palette.
    /// </summary>
    public Color GetColor(int idx) {
        return _colors[idx];
    }

    public void SetColorFoce(int idx) {
        // Only indices at or past the end fall back to the first color.
        if (idx >= _colors.Length) {
            idx = 0;
        }

        if (_img != null) {
            _img.color = _colors[idx];
        }
    }

    public void SetColorBlend(int idx, float speed = 1.5f) {
        if (idx >= _colors.Length) {
            idx = 0;
        }

        if (_img != null) {
            new TweenColor(speed, _img, _colors[idx]).DoAlive();
        }
    }
}
