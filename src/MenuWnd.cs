/*
 * Runs the main menu screen, which shows the stored best score, a three-row leaderboard and a
 * Facebook login button. OnShow raises the player's leaderboard entry to the stored best and
 * re-sorts before filling the rows. A login result stores the user id, requests profile data and
 * saves. The visibility of the login button and the leaderboard label follows the SDK's login
 * state.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

internal class MenuWnd : GuiScreen {
    private Text _bestScores;
    private Button _btnFacebook;
    private GameObject _bestPlayers;

    private readonly MenuPlayerItem[] _top3 = new MenuPlayerItem[3];

    protected override void OnStart() {
        base.OnStart();

        _bestScores = GetChild<Text>("txt_val_best_score");
        _bestPlayers = GetChild<Text>("txt_best_players").gameObject;
        _btnFacebook = GetChild<Button>("btn_facebook");

        // Rows 2 and 3 are clones of the first row. They are renamed "player" and given a listener
        // that opens the rating screen, like the "player" branch in OnBtnClick.
        _top3[0] = GetChild<MenuPlayerItem>("player");
        for (int i = 1; i < _top3.Length; i++) {
            _top3[i] = _top3[0].Clone<MenuPlayerItem>();
            _top3[i].name = "player";
            _top3[i].GetComponent<Button>().onClick.AddListener(() => DelayedSwitch("rating", 0.1f));
        }
    }

    protected override void OnShow() {
        base.OnShow();

        if (DataStorage.Player != null) {
            _bestScores.text = DataStorage.Player.BestScores.ToString();

            FacebookUserData data = FacebookData.GetUserInfo(DataStorage.Player.Vid);
            // The entry is only ever raised, never lowered, and the list is re-sorted so the rows
            // see the new order.
            if (data != null && data.Scores < DataStorage.Player.BestScores) {
                data.Scores = DataStorage.Player.BestScores;
                FacebookData.DoSort();
            }
        }

        for (int i = 0; i < _top3.Length; i++) {
            _top3[i].Setup(i);
        }

        // The login button shows only when the SDK is initialized and no one is logged in; the
        // leaderboard label shows only while logged in.
        _btnFacebook.gameObject.SetActive(!FB.IsLoggedIn && FB.IsInitialized);
        _bestPlayers.SetActive(FB.IsLoggedIn);
    }

    protected override void OnBtnClick(string btn, ButtonAnims.ClickAction action) {
        if (btn == "btn_facebook") {
            List<string> perms = new List<string> {"public_profile"};
            // Requests only the public profile permission; OnLoginFacebook receives the result.
            FB.LogInWithReadPermissions(perms, OnLoginFacebook);
        } else if (btn == "btn_like") {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
        } else if (btn == "player") {
            DelayedSwitch("rating", 0.1f);
        } else {
            base.OnBtnClick(btn, action);
        }
    }

    private void OnLoginFacebook(ILoginResult result) {
        if (FB.IsLoggedIn) {
            DataStorage.Player.Vid = result.AccessToken.UserId;
            Utils.Log(DataStorage.Player.Vid);

            FacebookData.LoadUserInfo(DataStorage.Player.Vid, null);
            Saver.DoSave();
        }

        // This runs whether or not the login succeeded, so the buttons match the current state.
        _btnFacebook.gameObject.SetActive(!FB.IsLoggedIn && FB.IsInitialized);
        _bestPlayers.SetActive(FB.IsLoggedIn);
    }
}
