/*
 * Plays staggered line-clear particle effects: one horizontal copy per cleared row and one
 * vertical copy per cleared column, each taken from a pool grown from a template object. Run
 * places each copy along the board, picks its start color from a rotating index shared by both
 * loops, and activates it after a per-line delay.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CleanLineFx : ExtMonoBeh {
    [SerializeField] private GameObject _verical;
    [SerializeField] private GameObject _horizontal;
    [SerializeField] private Vector2 _delta;

    private readonly List<GameObject> _vertPool = new List<GameObject>(5);
    private readonly List<GameObject> _horPool = new List<GameObject>(5);

    /// <summary>
    /// The templates are hidden so that only the pooled copies show.
    /// </summary>
    private void Awake() {
        _verical.SetActive(false);
        _horizontal.SetActive(false);
    }

    public void HideAll() {
        Utils.ResizePool(_horPool, _horizontal, 0);
        Utils.ResizePool(_vertPool, _verical, 0);
    }

    public void Run(float delay, IList<int> rows, IList<int> cols, ColorStorage colors) {
        Utils.ResizePool(_horPool, _horizontal, rows.Count);
        Utils.ResizePool(_vertPool, _verical, cols.Count);

        // The color index cycles through 2..9 across both loops: after index 9 it becomes 10, and
        // 2 + 8 % 8 wraps it back to 2.
        int colorIdx = 2;

        for (int i = 0; i < rows.Count; i++) {
            // The offset counts from row 9: row 9 sits at the template, and row 0 sits nine steps
            // of _delta.y above it.
            _horPool[i].transform.position = _horizontal.transform.position + Vector3.up * _delta.y * (9 - rows[i]);

            ParticleSystem ps = _horPool[i].GetComponent<ParticleSystem>();
            ParticleSystem.MainModule main = ps.main;
            main.startColor = i == 0 ? Color.white : colors.GetColor(colorIdx);

            _horPool[i].SetActive(false);
            colorIdx++;
            colorIdx = 2 + (colorIdx - 2) % 8;
            // Each copy is deactivated, then reactivated after delay + 0.1 + i * 0.23 seconds, so
            // the third line (i = 2) starts at delay + 0.56.
            new TweenWait(delay + 0.1f + i * 0.23f, delegate(GameObject arg) { arg.SetActive(true); }, _horPool[i]).DoAlive();
        }

        for (int i = 0; i < cols.Count; i++) {
            _vertPool[i].transform.position = _verical.transform.position + Vector3.right * _delta.x * (9 - cols[i]);

            ParticleSystem ps = _vertPool[i].GetComponent<ParticleSystem>();
            ParticleSystem.MainModule main = ps.main;
            // The first column is white only when the rows left the index at 2, which happens with
            // no rows or with a multiple of eight rows.
            main.startColor = (i == 0 && colorIdx == 2) ? Color.white : colors.GetColor(colorIdx);

            _vertPool[i].SetActive(false);
            colorIdx++;
            colorIdx = 2 + (colorIdx - 2) % 8;
            new TweenWait(delay + 0.1f + i * 0.23f, delegate(GameObject arg) { arg.SetActive(true); }, _vertPool[i]).DoAlive();
        }
    }
}
