/*
 * Collects every FigureConfig under this object on Awake and loads them in order, keeping the
 * index so that a repeated call skips configs already loaded.
 */
using UnityEngine;

internal class Figures : ExtMonoBeh {
    private FigureConfig[] _figures;
    private int _curIdx;

    private void Awake() {
        _figures = GetComponentsInChildren<FigureConfig>();
    }

    public bool Load() {
        while (_curIdx < _figures.Length) {
            _figures[_curIdx].Load();
            _curIdx++;
        }
        return _curIdx < _figures.Length;
    }
}
