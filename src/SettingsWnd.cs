/*
 * Runs the settings screen, which shows the best score, sound and music toggles, the current
 * language with its flag, and a list of other games. A restore button appears on iPhone and macOS
 * players. Each toggle flips the player's flag, saves, and refreshes the on/off icons, and the
 * music toggle also calls PlayMusic. Link buttons open external addresses, and unmatched buttons
 * go to the base handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using utils;

internal class SettingsWnd : GuiScreen {
    private Text _lang;
    private Image _flag;
    private GameObject _soundOn;
    private GameObject _soundOff;
    private GameObject _musicOn;
    private GameObject _musicOff;
    private GameObject _btnRestore;
    private Text _bestScores;
    private OtherGameItem _sample;

    private readonly List<OtherGameItem> _pool = new List<OtherGameItem>();

    protected override void OnStart() {
        base.OnStart();

        _lang = GetChild<Text>("txt_lang");
        _flag = GetChild<Image>("ico_flag");
        _soundOn = GetChild<Image>("sound_on").gameObject;
        _soundOff = GetChild<Image>("sound_off").gameObject;
        _musicOn = GetChild<Image>("music_on").gameObject;
        _musicOff = GetChild<Image>("music_off").gameObject;
        // The child name contains a space and must match the button name checked in OnBtnClick.
        _btnRestore = GetChild<Button>("btn_restore purchases").gameObject;
        _bestScores = GetChild<Text>("txt_val_best_score");

        _sample = GetChild<OtherGameItem>("item");
    }

    protected override void OnShow() {
        base.OnShow();

        _bestScores.text = DataStorage.Player.BestScores.ToString();

        // The restore button is shown only on iPhone and macOS players.
        _btnRestore.SetActive(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer);

        // The pool is sized to one item per game, and each item gets the game at the same index.
        Utils.ResizePool(_pool, _sample, DataStorage.OtherGames.Count);
        for (int i = 0; i < DataStorage.OtherGames.Count; i++) {
            _pool[i].Setup(DataStorage.OtherGames[i]);
        }

        UpdateStates();
    }

    protected override void OnBtnClick(string btn, ButtonAnims.ClickAction action) {
        if (btn == "btn_lang") {
            DelayedSwitch("lang", 0.1f);
        } else if (btn == "btn_sound") {
            DataStorage.Player.Sound = !DataStorage.Player.Sound;
            Saver.DoSave();

            UpdateStates();
        } else if (btn == "btn_music") {
            DataStorage.Player.Music = !DataStorage.Player.Music;
            Saver.DoSave();

            UpdateStates();

            Manager.PlayMusic(string.Empty);
        } else if (btn == "btn_restore purchases" ||
                   btn == "btn_disable_ads") {
        } else if (btn == "btn_site") {
            Application.OpenURL("http://solmerex.example");
        } else if (btn == "btn_mail") {
            Application.OpenURL("mailto:contact@solmerex.example");
        } else {
            base.OnBtnClick(btn, action);
        }
    }

    private void UpdateStates() {
        // Each on/off icon pair shows exactly one side, matching the player's flag.
        _soundOn.SetActive(DataStorage.Player.Sound);
        _soundOff.SetActive(!DataStorage.Player.Sound);

        _musicOn.SetActive(DataStorage.Player.Music);
        _musicOff.SetActive(!DataStorage.Player.Music);

        // The language label is the localized text keyed by the current language's name, and the
        // flag sprite loads from "Flags/" plus that name.
        _lang.text = Lang.Get(Lang.Instance.CurLang.ToString());
        _flag.sprite = ResStorage.GetSprite("Flags/" + Lang.Instance.CurLang);
    }
}
