/*
 * Shows the best score and a list built from the other-games entries, and switches the interface
 * language from per-language buttons. The choice is saved to the player data and then passed on to
 * the base handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using utils;

class LangWnd : GuiScreen
{
    private readonly List<OtherGameItem> _pool = new List<OtherGameItem>();
    private Text _bestScores;
    private OtherGameItem _sample;

    protected override void OnStart()
    {
        base.OnStart();
        _bestScores = GetChild<Text>("txt_val_best_score");
        _sample = GetChild<OtherGameItem>("item");
    }

    protected override void OnShow()
    {
        base.OnShow();
        _bestScores.text = DataStorage.Player.BestScores.ToString();
        // Pooled items are resized to the number of entries and set up in order, one per entry.
        Utils.ResizePool(_pool, _sample, DataStorage.OtherGames.Count);
        for (var i = 0; i < DataStorage.OtherGames.Count; ++i)
            _pool[i].Setup(DataStorage.OtherGames[i]);
    }

    protected override void OnBtnClick(string btn, ButtonAnims.ClickAction action)
    {
        // An unknown button name leaves the language as it is, but the current language is still
        // saved.
        switch (btn)
        {
            case "btn_ru":
                Lang.Instance.SetLang(SystemLanguage.Russian);
                break;
            case "btn_fr":
                Lang.Instance.SetLang(SystemLanguage.French);
                break;
            case "btn_jp":
                Lang.Instance.SetLang(SystemLanguage.Japanese);
                break;
            case "btn_cn":
                Lang.Instance.SetLang(SystemLanguage.Chinese);
                break;
            case "btn_de":
                Lang.Instance.SetLang(SystemLanguage.German);
                break;
            case "btn_en":
                Lang.Instance.SetLang(SystemLanguage.English);
                break;
            case "btn_it":
                Lang.Instance.SetLang(SystemLanguage.Italian);
                break;
        }
        // The pick is saved at once; the base handler runs for every button, the language buttons included.
        DataStorage.Player.Lang = Lang.Instance.CurLang;
        Saver.DoSave();
        base.OnBtnClick(btn, action);
    }
}
