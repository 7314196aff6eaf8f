/*
 * Runs the full leaderboard screen: one row per Facebook user, a fade-in of the background group,
 * and a logout button that logs out and switches to "_back_".
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

internal class Top100Wnd : GuiScreen {
    private MenuPlayerItem _sample;
    private CanvasGroup _group;
    private ButtonAnims _facebook;

    private readonly List<MenuPlayerItem> _pool = new List<MenuPlayerItem>(100);

    protected override void OnStart() {
        base.OnStart();

        _sample = GetChild<MenuPlayerItem>("player");
        _group = GetChild<CanvasGroup>("fon");
        _facebook = GetChild<ButtonAnims>("btn_facebook_logout");
    }

    protected override void OnShow() {
        base.OnShow();

        // Rows are bound by index, so row i shows the user at position i.
        Utils.ResizePool(_pool, _sample, FacebookData.Users.Count);
        for (int i = 0; i < _pool.Count; i++) {
            _pool[i].Setup(i);
        }

        // Alpha resets to 0 and fades to 1 over 0.6 seconds each time the screen opens.
        _group.alpha = 0;
        new TweenFade(0.6f, _group, 1).DoAlive();

        // The logout button is visible only while a user is logged in.
        _facebook.Visible = FB.IsLoggedIn;
    }

    protected override void OnBtnClick(string btn, ButtonAnims.ClickAction action) {
        if (btn == "btn_facebook_logout") {
            FB.LogOut();
            DelayedSwitch("_back_", 0.1f);
        } else {
            base.OnBtnClick(btn, action);
        }
    }
}
