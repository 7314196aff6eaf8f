/*
 * Runs the store screen, which shows the player's rotation count, a three-row leaderboard and a
 * Facebook login button. OnShow raises the player's leaderboard score to the stored best and
 * re-sorts before filling the rows. After login, the user id is stored, profile data is requested
 * and the data is saved. Update refreshes the rotation label each frame and hides it while OffAdv
 * is set.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

internal class StoreWnd : GuiScreen {
    private Text _rotations;
    private Button _btnFacebook;
    private GameObject _bestPlayers;

    private readonly MenuPlayerItem[] _top3 = new MenuPlayerItem[3];
    private readonly Text[] _prices = new Text[5];

    protected override void OnStart() {
        base.OnStart();

        _rotations = GetChild<Text>("txt_col");
        _bestPlayers = GetChild<Text>("txt_best_players").gameObject;
        _btnFacebook = GetChild<Button>("btn_facebook");

        // The clones are renamed "player" and each gets a listener that opens the rating screen.
        _top3[0] = GetChild<MenuPlayerItem>("player");
        for (int i = 1; i < _top3.Length; i++) {
            _top3[i] = _top3[0].Clone<MenuPlayerItem>();
            _top3[i].name = "player";
            _top3[i].GetComponent<Button>().onClick.AddListener(() => DelayedSwitch("rating", 0.1f));
        }

        for (int i = 0; i < _prices.Length; i++) {
            // Price labels are looked up as "txt_price0" through "txt_price4".
            _prices[i] = GetChild<Text>("txt_price" + i);
        }
    }

    protected override void OnShow() {
        base.OnShow();

        _rotations.text = DataStorage.Player.Rotations.ToString();

        FacebookUserData data = FacebookData.GetUserInfo(DataStorage.Player.Vid);
        // Only a higher stored best updates the entry, and DoSort then reorders the list the rows
        // index into.
        if (data != null && data.Scores < DataStorage.Player.BestScores) {
            data.Scores = DataStorage.Player.BestScores;
            FacebookData.DoSort();
        }

        for (int i = 0; i < _top3.Length; i++) {
            _top3[i].Setup(i);
        }

        // The login button shows only when the SDK is initialized and no one is logged in; the
        // leaderboard label shows only while logged in.
        _btnFacebook.gameObject.SetActive(!FB.IsLoggedIn && FB.IsInitialized);
        _bestPlayers.SetActive(FB.IsLoggedIn);
    }

    private void Update() {
        _rotations.gameObject.SetActive(!DataStorage.Player.OffAdv);

        _rotations.text = DataStorage.Player.Rotations.ToString();
    }

    protected override void OnBtnClick(string btn, ButtonAnims.ClickAction action) {
        if (btn == "btn_facebook") {
            List<string> perms = new List<string> {"public_profile"};
            FB.LogInWithReadPermissions(perms, OnLoginFacebook);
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

        // This runs after any login result, so visibility matches the SDK state.
        _btnFacebook.gameObject.SetActive(!FB.IsLoggedIn && FB.IsInitialized);
        _bestPlayers.SetActive(FB.IsLoggedIn);
    }
}
