/*
 * Static store for shared game data: the Player settings, the figure models grouped by difficulty
 * and the other-games list. Load does the whole setup in one call. LoadAsync spreads the same
 * steps over several frames and then sets Loaded, which DataLoader polls before it uses Player.
 */
using System.Collections;
using System.Collections.Generic;
using utils;
using UnityEngine;

static class DataStorage {
    public static Dictionary<int, List<FigModel>> Figures = new Dictionary<int, List<FigModel>>();
    public static List<OtherGame> OtherGames = new List<OtherGame>();
    private static Saver _saver;
    public static Player Player;
    private static readonly Lang _lang = new Lang();
    public static bool Loaded;

    public static void Load() {
        if (Loaded) {
            return;
        }
        _saver = new Saver(false);
        Player = new Player();
        _saver.AddWanter(Player);
        _lang.Load();
        Loaded = true;
    }

    public static IEnumerator LoadAsync() {
        if (Loaded) {
            yield return null;
        }
        _lang.Load();
        yield return new WaitForEndOfFrame();

        // Player is created only after the saver exists and is registered as a wanter last; Loaded
        // flips after a further 0.1 s pause.
        _saver = new Saver(false);
        yield return new WaitForEndOfFrame();

        Player = new Player();
        yield return new WaitForEndOfFrame();

        _saver.AddWanter(Player);
        yield return new WaitForSeconds(0.1f);
        Loaded = true;
        yield break;
    }

    public static void AddFig(FigModel fig) {
        // A difficulty's list is created with its first figure, so Figures holds keys only for
        // difficulties that have figures.
        if (!Figures.ContainsKey(fig.Difficulty)) {
            Figures.Add(fig.Difficulty, new List<FigModel>());
        }
        Figures[fig.Difficulty].Add(fig);
    }

    public static void LoadOtherGames(JSONArray ar) {
        for (int i = 0; i < ar.Count; i++) {
            var game = new OtherGame();
            game.Url = ar[i].GetKey("url", string.Empty);
            // Icons download on DataLoader's coroutine runner, so each game is listed at once and
            // its Icon stays null until the download succeeds.
            DataLoader.Instance.StartCoroutine(game.LoadPictureEnumerator(ar[i].GetKey("icon", string.Empty)));
            OtherGames.Add(game);
        }
    }
}
