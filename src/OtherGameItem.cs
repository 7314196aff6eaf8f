/*
 * Shows one entry for another game: its icon and a button that opens its Url. The click handler
 * reads _game at click time, and Update copies the icon again every frame.
 */
using UnityEngine;
using UnityEngine.UI;

internal class OtherGameItem : ExtMonoBeh {
    private Image _icon;

    private OtherGame _game;

    private void Awake() {
        _icon = GetChild<Image>("ico_game");

        GetComponentInChildren<Button>().onClick.AddListener(delegate { Application.OpenURL(_game.Url); });
    }

    public void Setup(OtherGame game) {
        _game = game;

        Update();
    }

    private void Update() {
        _icon.sprite = _game.Icon;
    }
}
