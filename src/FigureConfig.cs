/*
 * Converts an editor grid of child images into a figure model with one bit per enabled Image. It
 * registers the model in DataStorage and destroys its own object, so Load runs once per object.
 */
using UnityEngine;
using UnityEngine.UI;

internal class FigureConfig : ExtMonoBeh {
    [SerializeField] private int _difficulty;

    private void Awake() {}

    public void Load() {
        GridLayoutGroup parent = GetComponent<GridLayoutGroup>();
        Transform pp = parent.transform;

        // Height uses integer division: 7 children with 3 columns give height 2, and only the
        // first 6 cells are read.
        FigModel fm = new FigModel(parent.constraintCount, pp.childCount / parent.constraintCount);
        for (int i = 0; i < pp.childCount && i < fm.Width * fm.Height; i++) {
            fm.Bits[i] = pp.GetChild(i).GetComponent<Image>().enabled;
        }
        fm.Difficulty = _difficulty;

        DataStorage.AddFig(fm);

        DestroyImmediate(gameObject);
    }
}
