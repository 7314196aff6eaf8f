/*
 * Tests play the game end to end. Play.Start or Play.NewGame sets up a scene. Play.Run then feeds
 * text commands (click, drag, wait, show) and returns the resulting log, which assertions search
 * as plain text; objects fetched through Program are also read directly. Tests also set shared
 * static state such as DataStorage.Player, the FB_USER variable and Application.platform, so every
 * test begins with Play.Start or Play.NewGame rather than relying on what an earlier test left.
 */
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs of the game, each played through the host's scenes, commands and frame loop.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Three figures, each a vertical column three cells tall. '/' separates rows: turning "###"
    /// gives "#/#/#".
    /// </summary>
    private static readonly string[] Columns = { "#/#/#", "#/#/#", "#/#/#" };

    /// <summary>
    /// Reads the 10x10 board as 100 chars, '#' for a visible cell. Index is y*10+x, so column 4 row
    /// 5 is 54.
    /// </summary>
    private static string Board()
    {
        return string.Concat(Program.Board().Select(c => c.Vis ? '#' : '.'));
    }

    private static Color Background()
    {
        return Program.Find<Image>("bkg").color;
    }

    /// <summary>
    /// toMenu is false, so the loading screen is still up and its dots can be sampled before the
    /// menu opens.
    /// </summary>
    [Fact]
    public void StartAnimatesTheDotsLoadsTheDataAndOpensTheMenu()
    {
        Play.Start(toMenu: false);
        var dots = Program.Find<GridLayoutGroup>("progress").GetComponentsInChildren<Image>();
        Play.Run("wait 0.02");
        // The dot alphas sampled 0.06 s apart must differ, which is how the dot animation is
        // detected.
        var before = dots.Select(d => d.color.a).ToArray();
        Play.Run("wait 0.06");
        Assert.NotEqual(before, dots.Select(d => d.color.a).ToArray());
        Assert.Contains("screen: loading", Play.Show());
        Play.Run("wait 2");
        Assert.Contains("screen: menu", Play.Show());
        // Loaded data is expected to hold 5, 4 and 3 figures for levels 0, 1 and 2, plus two other
        // games.
        Assert.Equal(new[] { 5, 4, 3 }, Enumerable.Range(0, 3).Select(l => DataStorage.Figures[l].Count));
        Assert.Equal(2, DataStorage.OtherGames.Count);
        Assert.Contains("text txt_best_score: Best score", Play.Show());
    }

    [Fact]
    public void MenuShowsTheBestScoreTheLoginAndAfterItTheTopThree()
    {
        Play.Start();
        var menu = Play.Show();
        Assert.Contains("text txt_val_best_score: 0", menu);
        // The trailing newline keeps this from matching btn_facebook_logout.
        Assert.Contains("button btn_facebook\n", menu);
        Assert.DoesNotContain("txt_name", menu);
        // With FB_USER unset the login is user 1001, as the save file checked below shows. The top
        // three then appear at ranks 1 and 3 with their ratings.
        menu = Play.Run("click btn_facebook", "wait 1", "show");
        Assert.Contains("text txt_name: Boris\ntext txt_rating: 900\ntext txt_num: 1", menu);
        Assert.Contains("text txt_name: Dmitri\ntext txt_rating: 120\ntext txt_num: 3", menu);
        // Searching only from "screen:" onward checks the show output, not the log lines of the
        // click before it.
        Assert.DoesNotContain("button btn_facebook\n", menu.Substring(menu.IndexOf("screen:")));
        Assert.Contains("\"vid\":\"1001\"", Play.SaveFile);
        Assert.Contains("open url: https://play.google.com/store/apps/details?id=YOUR_APP_ID", Play.Run("click btn_like"));
        Assert.Contains("screen: rating", Play.Run("click player", "wait 0.5", "show"));
    }

    [Fact]
    public void LoginIsKeptAfterARestart()
    {
        Play.Start();
        // FB_USER picks the user the login returns. It is cleared right after so later tests log
        // in as the default user again.
        Environment.SetEnvironmentVariable("FB_USER", "1005");
        Play.Run("click btn_facebook", "wait 1");
        Environment.SetEnvironmentVariable("FB_USER", null);
        // Setting 300 and saving before the restart lets the restarted menu rank this user third,
        // ahead of the previous third at 120.
        DataStorage.Player.BestScores = 300;
        Saver.DoSave();
        Play.Start(keepSave: true);
        var menu = Play.Show();
        Assert.Contains("text txt_name: Boris\ntext txt_rating: 900\ntext txt_num: 1", menu);
        Assert.Contains("text txt_name: Eva\ntext txt_rating: 300\ntext txt_num: 3", menu);
        Assert.DoesNotContain("button btn_facebook\n", menu);
    }

    [Fact]
    public void NewGameDealsThreeDifferentColouredFiguresWithStaggeredEntry()
    {
        Play.Start();
        // Encodes a figure as its width followed by its cells, so shapes can be compared as
        // strings.
        Func<FigModel, string> outline = m => m.Width + string.Concat(m.Bits.Select(b => b ? '#' : '.'));
        var shapes = DataStorage.Figures[0].Select(outline).ToArray();
        Play.Run("click btn_play", "wait 0.15");
        var figures = Program.Figures();
        var anims = figures.Select(f => f.GetComponentInChildren<Animation>(true).gameObject).ToArray();
        // Entry is staggered: after 0.15 s the first figure's animation object is active but the
        // third's is not yet.
        Assert.True(anims[0].activeSelf);
        Assert.False(anims[2].activeSelf);
        Play.Run("wait 0.3");
        Assert.All(anims, a => Assert.Equal("btn_move", a.GetComponent<Animation>().Playing));
        Assert.Equal(3, figures.Select(f => f.Model).Distinct().Count());
        Assert.All(figures, f => Assert.Contains(f.Model, DataStorage.Figures[0]));
        Assert.All(figures, f => Assert.InRange(f.ColorIdx, 0, 4));
        // The level-0 list must now be in a different order than before dealing.
        Assert.NotEqual(shapes, DataStorage.Figures[0].Select(outline));
        Assert.True(figures.Select(f => f.ColorIdx).Distinct().Count() > 1);
    }

    [Fact]
    public void DraggedFigureSnapsToAFreeCellOrGoesBack()
    {
        // The predicate marks filled cells; here the board starts empty. Shapes use '/' between
        // rows.
        Play.NewGame(new[] { "#./##", "#", "###" }, (x, y) => false);
        Program.Figures()[1].Model.Difficulty = 2;
        // Figure 0 "#./##" dropped with its top-left at column 4 row 4 fills (4,4), (4,5) and
        // (5,5), i.e. cells 44, 54 and 55.
        Play.Run("drag 0 4 4", "wait 1");
        Assert.Equal(new[] { 44, 54, 55 }, Enumerable.Range(0, 100).Where(c => Board()[c] == '#'));
        // The expected scores fit 4 points per cell: 3 cells give 12. Figure 1 at difficulty 2
        // later adds 8 for its single cell, making 20.
        Assert.Contains("text txt_val_score: 12", Play.Show());
        Assert.Contains("figure 0: -", Play.Show());
        // A placed figure can't be dragged again, and column 10 lies outside the 0..9 board; both
        // are only logged.
        var log = Play.Run("drag 0 4 4", "drag 0 10 0");
        Assert.Contains("figure 0 is not dragged", log);
        Assert.Contains("no figure 0 or cell 10 0", log);
        // "###" at column 8 would need columns 8 to 10, so it stays in the tray and the score is
        // unchanged.
        var show = Play.Run("drag 2 8 0", "wait 1", "show");
        Assert.Contains("figure 2: ###", show);
        Assert.Contains("text txt_val_score: 12", show);
        Assert.Contains("text txt_val_score: 20", Play.Run("drag 1 0 0", "wait 1", "show"));
    }

    [Fact]
    public void ClearedLineIsEmptyWhenTheGameOverCheckRuns()
    {
        // Row 9 lacks only x=0, and the diagonal x==y is empty elsewhere. Dropping "#" at 0 9
        // clears row 9, which is then the only place the ten-wide bar fits. If the clearing ran
        // after the fit check, game over or the buy offer would appear.
        Play.NewGame(new[] { "#", "##########" }, (x, y) => y == 9 ? x > 0 : y == 0 ? x > 0 && x < 9 : x != y);
        // Hiding figure 2 leaves the bar as the only figure the check must place.
        Program.Figures()[2].Hide();
        var show = Play.Run("drag 0 0 9", "wait 2", "show");
        Assert.DoesNotContain("node game_over", show);
        Assert.DoesNotContain("node buy", show);
    }

    [Fact]
    public void FullRowAndColumnClearFromTheMiddleOutward()
    {
        // Row 9 minus x=0 and column 0 minus y=9 are filled, so one cell at (0,9) completes both
        // lines.
        Play.NewGame(new[] { "#" }, (x, y) => (y == 9 && x > 0) || (x == 0 && y < 9));
        Play.Run("drag 0 0 9", "wait 0.5");
        // After 0.5 s the centre cells 94, 95, 40 and 50 are already gone while 93 and 96 remain,
        // showing the clear spreading from the middle.
        Assert.Equal("#..#..", Board().Substring(93, 4) + Board()[40] + Board()[50]);
        Assert.NotNull(Program.Find<ParticleSystem>("fx_h(Clone)"));
        Assert.NotNull(Program.Find<ParticleSystem>("fx_v(Clone)"));
        Play.Run("wait 3");
        Assert.Equal(new string('.', 100), Board());
        // The totals fit 4 for the placed cell plus 90 for the two lines. The second drop below
        // completes only column 0 and adds 44, i.e. 4 plus 40.
        Assert.Contains("text txt_val_score: 94", Play.Show());
        // Refills column 0 rows 0..8 directly, and gives figure 0 a new "#" shape since the first
        // one was used.
        for (var y = 0; y < 9; y++) Program.Board()[y * 10].Vis = true;
        Program.Figures()[0].Setup(Play.Shape("#"));
        Assert.Contains("text txt_val_score: 138", Play.Run("drag 0 0 9", "wait 3", "show"));
    }

    [Fact]
    public void NewBestScoreIsKeptSavedRaisedAndSent()
    {
        Play.Start();
        Environment.SetEnvironmentVariable("FB_USER", "1005");
        Play.Run("click btn_facebook", "wait 1", "click btn_play", "wait 1");
        Environment.SetEnvironmentVariable("FB_USER", null);
        Program.Figures()[0].Setup(Play.Shape("#"));
        // One cell scores 4, which beats the logged-in user's best of 0.
        Assert.Contains("text txt_val_best_score: 4", Play.Run("drag 0 0 0", "wait 1", "show"));
        Assert.Contains("\"scores\":4", Play.SaveFile);
        Assert.Equal(4, FacebookData.GetUserInfo("1005").Scores);
        // The server's top list is expected to carry the new score for user 1005.
        Assert.Contains("{\"vid\":\"1005\",\"score\":4}", new WWW("http://scores.example/bp?w=top100&vid=1005").text);
        Play.Start(keepSave: true);
        Assert.Contains("text txt_val_best_score: 4", Play.Show());
    }

    [Fact]
    public void NoFitEndsTheGameAFitNeedingATurnAsksToBuyAndRetryStartsAgain()
    {
        // Everything except the diagonal and (0,9) is filled; figure 1 "#" then takes (9,9) on the
        // diagonal.
        Play.NewGame(new[] { ".#/##/#.", "#", "###" }, (x, y) => x != y && !(x == 0 && y == 9));
        var turned = Play.Run("drag 1 9 9", "wait 1", "click btn_rotation", "show");
        // Turning rewrites each shape: ".#/##/#." becomes "##./.##" and "###" becomes "#/#/#".
        Assert.Contains("figure 0: ##./.##", turned);
        Assert.Contains("figure 2: #/#/#", turned);
        // Only column 0 rows 0..2 are free, so the vertical columns fit until turned. With one
        // rotation spent there is none left for turning back, and the buy offer appears instead of
        // game over.
        Play.NewGame(Columns, (x, y) => !(x == 0 && y < 3));
        DataStorage.Player.Rotations = 1;
        var show = Play.Run("click btn_rotation", "wait 1", "show");
        Assert.Contains("node buy", show);
        Assert.DoesNotContain("node game_over", show);
        // A full board gives game over, with the board dimmed to alpha 0.1; retry empties it and
        // restores alpha 1.
        Play.NewGame(Columns, (x, y) => true);
        show = Play.Run("click btn_rotation", "wait 1", "show");
        Assert.Contains("node game_over", show);
        Assert.Equal(0.1f, Program.Find<CanvasGroup>("board").alpha);
        show = Play.Run("click btn_retry", "wait 1", "show");
        Assert.DoesNotContain("node game_over", show);
        Assert.Equal(new string('.', 100), Board());
        Assert.Equal(1f, Program.Find<CanvasGroup>("board").alpha);
    }

    [Fact]
    public void RotationTurnsAllFiguresAndCostsOneUnlessAdsAreOff()
    {
        Play.NewGame(new[] { "###", "##", "#./##" }, (x, y) => false);
        var show = Play.Run("click btn_rotation", "show");
        Assert.Contains("figure 0: #/#/#\nfigure 1: #/#\nfigure 2: ##/#.", show);
        // The count starts at 10 (the store shows 10), so one turn leaves 9.
        Assert.Contains("\"rots\":9", Play.SaveFile);
        // With OffAdv set the turn is free and the count stays 9.
        DataStorage.Player.OffAdv = true;
        Play.Run("click btn_rotation");
        Assert.Equal(9, DataStorage.Player.Rotations);
        DataStorage.Player.OffAdv = false;
        DataStorage.Player.Rotations = 1;
        // At 0 rotations, btn_add takes the place of btn_rotation and leads to the store.
        show = Play.Run("click btn_rotation", "show");
        Assert.Contains("button btn_add", show);
        Assert.DoesNotContain("button btn_rotation", show);
        Assert.Contains("screen: store", Play.Run("click btn_add", "wait 1", "show"));
    }

    [Fact]
    public void RewardedVideoAddsTenRotationsAndResumesOrGoesBack()
    {
        Play.NewGame(Columns, (x, y) => !(x == 0 && y < 3));
        DataStorage.Player.Rotations = 1;
        // Spending the last rotation turns the columns so they no longer fit, which brings up the
        // buy panel with btn_adv.
        Play.Run("click btn_rotation", "wait 1");
        var show = Play.Run("click btn_adv", "wait 1", "show");
        Assert.Contains("ad: rewarded video shown", show);
        // The video adds 10 to the 0 left after the turn, and play resumes with the buy panel
        // gone.
        Assert.Equal(10, DataStorage.Player.Rotations);
        Assert.Contains("\"rots\":10", Play.SaveFile);
        Assert.Contains("screen: game", show);
        Assert.DoesNotContain("node buy", show);
        Play.NewGame(Columns, (x, y) => true);
        Play.Run("click btn_rotation", "wait 1");
        Assert.Contains("button btn_adv", Play.Show());
        Assert.Contains("screen: menu", Play.Run("click btn_adv", "wait 1", "show"));
        // On game over the video still pays: 10 minus the turn is 9, plus 10 gives 19, and play
        // returns to the menu.
        Assert.Equal(19, DataStorage.Player.Rotations);
    }

    [Fact]
    public void BannerShowsOnMobileGameAndInterstitialOnGameOver()
    {
        Play.Start();
        Assert.Contains("ad: banner shown", Play.Run("click btn_play", "wait 1"));
        Assert.Contains("ad: banner hidden", Play.Run("click btn_back", "wait 1"));
        Play.NewGame(Columns, (x, y) => true);
        Assert.Contains("ad: interstitial shown", Play.Run("click btn_rotation", "wait 1"));
        Play.Start();
        // On a desktop platform no banner is shown in the game.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.DoesNotContain("ad: banner shown", Play.Run("click btn_play", "wait 1"));
    }

    [Fact]
    public void ShareHidesThePanelCapturesTheScreenAndShowsItAgain()
    {
        Play.NewGame(Columns, (x, y) => true);
        // Share is clicked on the game-over panel. The panel is hidden at once and back after the
        // capture 0.3 s later.
        Play.Run("click btn_rotation", "wait 1", "click btn_share");
        Assert.DoesNotContain("node game_over", Play.Show());
        var log = Play.Run("wait 0.3", "show");
        Assert.Contains("screen captured: ", log);
        Assert.Contains("open url: file://", log);
        Assert.Contains("node game_over", log);
    }

    [Fact]
    public void BackgroundChangesEveryMinuteOfPlayAndOnPanels()
    {
        // No figures are dealt, so the game runs for the full minute without ending.
        Play.NewGame(new string[0], (x, y) => false);
        Play.Run("wait 2");
        var first = Background();
        Play.Run("wait 60");
        Assert.NotEqual(first, Background());
        // With rotations left, the full board below still ends in game over, whose panel sets a
        // fixed background colour.
        DataStorage.Player.Rotations = 5;
        Play.NewGame(Columns, (x, y) => true);
        Play.Run("click btn_rotation", "wait 2");
        Assert.Equal("#1A80E6", Background().ToString());
        // Kept as a reference so the same image is read after going back to the menu.
        var bkg = Program.Find<Image>("bkg");
        Play.Run("click btn_back", "wait 2");
        Assert.Equal("#0080FF", bkg.color.ToString());
    }

    [Fact]
    public void StoreFromTheGameKeepsTheRunningGame()
    {
        Play.NewGame(new[] { "#" }, (x, y) => false);
        // Placing one cell at (3,3) gives score 4 and fills cell 33; both must survive the trip to
        // the store and back.
        Play.Run("drag 0 3 3", "wait 1");
        Assert.Contains("screen: store", Play.Run("click btn_store", "wait 1", "show"));
        var show = Play.Run("click btn_back", "wait 1", "show");
        Assert.Contains("screen: game", show);
        Assert.Contains("text txt_val_score: 4", show);
        Assert.Equal('#', Board()[33]);
        Assert.Contains("screen: menu", Play.Run("click btn_back", "wait 1", "show"));
    }

    [Fact]
    public void SettingsToggleSoundAndMusicAndShowLanguageLinksAndGames()
    {
        Play.Start();
        var show = Play.Run("click btn_settings", "wait 1", "show");
        Assert.Contains("text txt_lang: English\nimage ico_flag: Flags/English", show);
        Assert.DoesNotContain("btn_restore purchases", show);
        // Splitting on the item name and subtracting one counts the two other-game entries.
        Assert.Equal(2, show.Split("button item(Clone)").Length - 1);
        Assert.Contains("text txt_val_best_score: 0", show);
        Assert.Contains("open url: http://solmerex.example", Play.Run("click btn_site"));
        Assert.Contains("open url: mailto:contact@solmerex.example", Play.Run("click btn_mail"));
        Assert.Contains("sound stopped: sounds/music", Play.Run("click btn_music"));
        Assert.Contains("\"music\":false", Play.SaveFile);
        Assert.Contains("sound: sounds/music", Play.Run("click btn_music"));
        Play.Run("click btn_sound");
        Assert.Contains("\"sound\":false", Play.SaveFile);
        // Only on iPhone does settings offer restoring purchases.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.Contains("button btn_restore purchases", Play.Run("click btn_back", "wait 1", "click btn_settings", "wait 1", "show"));
        Play.Run("click btn_back", "wait 1", "click btn_play", "wait 1");
        Program.Figures()[0].Setup(Play.Shape("#"));
        // With sound switched off, placing a figure logs no sound.
        Assert.DoesNotContain("sound: sounds/", Play.Run("drag 0 0 0", "wait 1"));
    }

    [Fact]
    public void LanguagePickedChangesEveryTextAndHoldsAfterARestart()
    {
        Play.Start();
        // Russian is picked in the language screen, and the flag and every text follow; the choice
        // is saved, so a restart keeps it.
        Play.Run("click btn_settings", "wait 1", "click btn_lang", "wait 1");
        var show = Play.Run("click btn_ru", "wait 1", "show");
        Assert.Contains("screen: settings", show);
        Assert.Contains("text txt_lang: Русский\nimage ico_flag: Flags/Russian", show);
        Assert.Contains("text txt_language: Язык", show);
        Play.Start(keepSave: true);
        Assert.Contains("text txt_play: Играть", Play.Show());
    }

    [Fact]
    public void StoreShowsRotationsTopThreeAndLogin()
    {
        Play.Start();
        var show = Play.Run("click btn_store", "wait 1", "show");
        Assert.Contains("text txt_col: 10", show);
        Assert.DoesNotContain("txt_name", show);
        show = Play.Run("click btn_facebook", "wait 1", "show");
        Assert.Contains("text txt_name: Boris", show);
        // With ads off, the rotation count disappears from the store within 0.1 s.
        DataStorage.Player.OffAdv = true;
        Assert.DoesNotContain("txt_col", Play.Run("wait 0.1", "show"));
    }

    [Fact]
    public void RatingFadesInTheWholeLeaderboardAndLogsOut()
    {
        Play.Start();
        // Opening the rating screen fades the fon group in: partly visible after 0.12 s, fully
        // after another second.
        Play.Run("click btn_facebook", "wait 1", "click player", "wait 0.12");
        var fon = Program.Find<CanvasGroup>("fon");
        Assert.InRange(fon.alpha, 0.01f, 0.5f);
        var show = Play.Run("wait 1", "show");
        Assert.Equal(1f, fon.alpha);
        // The whole leaderboard is listed, including the user with rating 0 whose rank varies.
        Assert.Matches("text txt_name: Anna\ntext txt_rating: 0\ntext txt_num: \\d", show);
        Assert.Contains("button btn_facebook_logout", show);
        var menu = Play.Run("click btn_facebook_logout", "wait 1", "show");
        Assert.Contains("screen: menu", menu);
        Assert.False(FB.IsLoggedIn);
        Assert.Contains("button btn_facebook\n", menu);
        Assert.DoesNotContain("txt_name", menu);
    }

    [Fact]
    public void LeaderboardComesFromTheServerWithFacebookNamesBestFirst()
    {
        Play.Start();
        // Before login only server ids are known, best first. Login fills in names and scores, and
        // each avatar is expected to be a one-pixel texture.
        Assert.Equal(new[] { "1002", "1003", "1004" }, FacebookData.Users.Take(3).Select(u => u.Vid));
        Play.Run("click btn_facebook", "wait 1");
        Assert.Equal(new[] { "Boris", "Chloe", "Dmitri" }, FacebookData.Users.Take(3).Select(u => u.Name));
        Assert.Equal(0, FacebookData.GetUserInfo("1001").Scores);
        Assert.Equal(new[] { 900, 640, 120 }, FacebookData.Users.Take(3).Select(u => u.Scores));
        Assert.All(FacebookData.Users.Take(3), u => Assert.Equal(1, u.Avatar.texture.width));
    }

    [Fact]
    public void OtherGamesComeFromTheServerWithIconsAndOpenTheirPage()
    {
        Play.Start();
        // Both server entries keep their order and get icons. Clicking the first item opens its
        // page.
        Assert.Equal(new[] { "http://games.example/stack", "http://games.example/lines" }, DataStorage.OtherGames.Select(g => g.Url));
        Assert.All(DataStorage.OtherGames, g => Assert.NotNull(g.Icon));
        Assert.Contains("open url: http://games.example/stack", Play.Run("click btn_settings", "wait 1", "click item(Clone)"));
    }
}
