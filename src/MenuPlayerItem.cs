/*
 * Shows one leaderboard row bound to an index into FacebookData.Users. Setup clears the row and
 * shows the place number. The per-frame Update then fills the name, score and avatar from
 * whichever user sits at that index.
 */
using UnityEngine;
using UnityEngine.UI;

internal class MenuPlayerItem : ExtMonoBeh {
    private Image _avatar;
    private Text _name;
    private Text _score;
    private Text _place;
    private Sprite _noAvatar;

    private FacebookUserData _user;
    private int _idx = -1;

    private void Awake() {
        _avatar = GetChild<Image>("avatar");
        _noAvatar = _avatar.sprite;
        _name = GetChild<Text>("txt_name");
        _score = GetChild<Text>("txt_rating");
        _place = GetChild<Text>("txt_num");
    }

    public void Setup(int idx) {
        _name.text = string.Empty;
        _score.text = string.Empty;
        _idx = idx;

        // Indices past the end of the list leave the row blank until Update picks up the user once
        // the list grows.
        if (FacebookData.Users.Count > idx) {
            _user = FacebookData.Users[idx];
            Update();
        } else {
            _user = null;
        }

        if (_place != null) {
            _place.text = (idx + 1).ToString();
        }
    }

    private void Update() {
        if (_user != null) {
            // The user is re-read every frame because sorting can move a different user to this
            // index.
            _user = FacebookData.Users[_idx];

            if (_user.IsActive) {
                _name.text = _user.Name;
                _score.text = _user.Scores.ToString();
                // A user without an avatar gets the sprite captured in Awake.
                _avatar.sprite = _user.Avatar != null ? _user.Avatar : _noAvatar;
            }  else {
                // Inactive users get Update(null), and the row keeps its previous texts.
                _user.Update(null);
            }
        } else if (_idx >= 0 && FacebookData.Users.Count > _idx) {
            _user = FacebookData.Users[_idx];
        }
    }
}
