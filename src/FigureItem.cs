/*
 * Shows a FigModel as a grid of FigureElement cells, with an optional mirror grid that is flipped
 * vertically. Setup and Rotate rebuild the cells from the model's bits and record the first set
 * cell as the anchor used for positioning. Hide disables touch input, IsEmpty then reports the
 * item as empty, and Rotate is skipped for empty items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class FigureItem : ExtMonoBeh {
    private GridLayoutGroup _fig;
    private GridLayoutGroup _mir;

    private FigureElement _sampleFig;
    private FigureElement _sampleMir;
    private TouchCatcher _touch;
    private Transform _self;
    private FigModel _model;
    private FigureElement _anchor;

    private List<FigureElement> _poolFig = new List<FigureElement>(16);
    private List<FigureElement> _poolMir = new List<FigureElement>(16);

    private void Awake() {
        _touch = GetComponent<TouchCatcher>();

        // Child "f" holds the figure grid and "m" holds the optional mirror; the first child of
        // each grid is the template its pool grows from.
        _fig = GetChild<GridLayoutGroup>("f");
        _sampleFig = _fig.transform.GetChild(0).GetComponent<FigureElement>();
        _poolFig.Add(_sampleFig);

        _mir = GetChild<GridLayoutGroup>("m");
        if (_mir != null) {
            _sampleMir = _mir.transform.GetChild(0).GetComponent<FigureElement>();
            _poolMir.Add(_sampleMir);
        }

        _self = transform;
    }

    public void Setup(FigModel model) {
        if (_touch != null) {
            _touch.interactable = true;
        }

        _model = model;

        UpdateBits();
    }

    private void UpdateBits() {
        // Setting the constraint count to the width makes the grid wrap its cells into model rows.
        _fig.constraintCount = _model.Width;

        Utils.ResizePool(_poolFig, _sampleFig, _model.Width * _model.Height);
        _sampleFig.Visible = true;

        _anchor = null;

        for (int i = 0; i < _model.Bits.Length; i++) {
            _poolFig[i].Vis = _model.Bits[i];

            // The anchor is the first set bit in row-major order.
            if (_anchor == null && _model.Bits[i]) {
                _anchor = _poolFig[i];
            }
        }

        if (_mir != null) {
            _mir.constraintCount = _model.Width;
            Utils.ResizePool(_poolMir, _sampleMir, _model.Width * _model.Height);
            _sampleMir.Visible = true;

            for (int y = 0; y < _model.Height; y++) {
                for (int x = 0; x < _model.Width; x++) {
                    // Mirror row y shows model row Height - 1 - y, so with height 3, mirror row 0
                    // shows model row 2.
                    _poolMir[x + y * _model.Width].Vis = _model.Bits[x + (_model.Height - 1 - y) * _model.Width];
                }
            }
        }
    }

    public bool IsDown {
        get { return _touch.IsDown(); }
    }

    public FigModel Model {
        get { return _model; }
    }

    public Vector3 Pos {
        get {
            return _self.localPosition;
        }
        set {
            _self.localPosition = value;
        }
    }

    /// <summary>
    /// Needs an anchor, so the model must have at least one set bit.
    /// </summary>
    public Vector2 GetAnchorPos() {
        return _anchor.ScreenPos();
    }

    public Vector2 GetAnchorLocalPos() {
        return _anchor.LocalPos();
    }

    public void SetColor(int colorIdx, Sprite crystal) {
        ColorIdx = colorIdx;
        // The sprite goes to every pooled cell, hidden ones too, so cells that become visible
        // later match.
        for (int i = 0; i < _poolFig.Count; i++) {
            _poolFig[i].SetSprite(crystal);
        }

        if (_mir != null) {
            for (int i = 0; i < _poolMir.Count; i++) {
                _poolMir[i].SetSprite(crystal);
            }
        }
    }

    public int ColorIdx { get; private set; }

    public void Rotate() {
        if (!IsEmpty) {
            _model.Rotate();

            UpdateBits();
        }
    }

    public void Hide() {
        if (_touch != null) {
            _touch.interactable = false;
        }

        for (int i = 0; i < _poolFig.Count; i++) {
            _poolFig[i].Vis = false;
        }
        if (_mir != null) {
            for (int i = 0; i < _poolMir.Count; i++) {
                _poolMir[i].Vis = false;
            }
        }
    }

    public bool IsEmpty {
        // This is true only after Hide has disabled an existing touch catcher; items without a
        // touch catcher never count as empty.
        get { return _touch != null && !_touch.interactable; }
    }

    public void PlayDragAnim() {
        for (int i = 0; i < _poolFig.Count; i++) {
            // Only visible cells are scaled down.
            if (_poolFig[i].Vis) {
                _poolFig[i].PlayDragAnim();
            }
        }
    }
}
