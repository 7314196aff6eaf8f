/*
 * Tests the pieces the game rests on, each on its own after Play.Start or Play.NewGame: the
 * exception log, the screen manager and its sound sources, tweens, the pager, button animations,
 * the ads singleton, synchronous data loading and the figure pick at high scores. Time advances
 * only through Play.Run waits or Engine.Frame, so each assertion reads state at a known moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The parts the jobs rest on: the exception log, screens, tweens, pager, button animations,
/// the ads object, loading at once and the figure pick.
/// </summary>
public class PartsTests
{
    /// <summary>
    /// Throws on every frame, so 0.2 s of frames would log many exceptions unless repeats are
    /// dropped.
    /// </summary>
    private class Thrower : MonoBehaviour
    {
        private void Update() { throw new InvalidOperationException("boom"); }
    }

    [Fact]
    public void ExceptionInAScriptIsLoggedOnceWithTheVersion()
    {
        Play.Start();
        new GameObject("thrower").AddComponent<Thrower>();
        var log = Play.Run("wait 0.2").Split('\n');
        Assert.Single(log, line => line.StartsWith("user: ver:1.0.6 exception:InvalidOperationException: boom"));
    }

    [Fact]
    public void ScreensSwitchOverlayGoBackAndReuseSoundSources()
    {
        Play.Start();
        var manager = ScreenManager.CurManager;
        Assert.Contains("screen: menu", Play.Run("click btn_settings", "wait 1", "click btn_back", "wait 1", "show"));
        Play.Run("click btn_settings", "wait 1", "click btn_lang", "wait 1");
        Assert.Equal("lang", manager.CurScreen.name);
        Assert.True(manager.GetScreen("settings").Visible);
        // "_back_ menu" returns from the lang overlay straight to menu. It hides settings beneath
        // it and empties the stack.
        manager.SwitchScreen("_back_ menu");
        Assert.Equal("menu", manager.CurScreen.name);
        Assert.False(manager.GetScreen("settings").Visible);
        Assert.True(manager.IsStackEmpty);
        var sources = manager.GetComponents<AudioSource>().Length;
        // Two overlapping sounds need two new sources. After 1.1 s a finished source is reused, so
        // the count stays the same.
        manager.PlaySound("a");
        manager.PlaySound("b");
        Assert.Equal(sources + 2, manager.GetComponents<AudioSource>().Length);
        Play.Run("wait 1.1");
        manager.PlaySound("c");
        Assert.Equal(sources + 2, manager.GetComponents<AudioSource>().Length);
    }

    [Fact]
    public void TweensWaitFadeColourAndRunInSequence()
    {
        Play.Start();
        var go = new GameObject("tweened");
        var group = go.AddComponent<CanvasGroup>();
        var image = go.AddComponent<Image>();
        var calls = 0;
        var order = string.Empty;
        new TweenWait(0.5f, arg => calls++).DoAlive();
        group.alpha = 0;
        new TweenFade(0.5f, group, 1).DoAlive();
        new TweenFade(0.5f, image, 0).DoAlive();
        new TweenColor(0.5f, image, new Color(1, 0, 0)).DoAlive();
        // Two 0.2 s waits in sequence: at 0.25 s only the first has fired.
        new TweenSequence().Add(new TweenWait(0.2f, arg => order += "a")).Add(new TweenWait(0.2f, arg => order += "b"));
        Play.Run("wait 0.25");
        Assert.Equal(0, calls);
        Assert.InRange(group.alpha, 0.3f, 0.7f);
        Assert.Equal("a", order);
        Play.Run("wait 1");
        Assert.Equal(1, calls);
        Assert.Equal(1f, group.alpha);
        Assert.Equal(0f, image.canvasRenderer.GetAlpha());
        Assert.Equal("#FF0000", image.color.ToString());
        Assert.Equal("ab", order);
    }

    [Fact]
    public void PagerDotsFollowTheScrolledList()
    {
        Play.Start();
        Play.Run("click btn_settings", "wait 1");
        var pager = Program.Find<Pager>("pager");
        var spots = pager.GetComponentsInChildren<Image>().Where(i => i.name == "spot(Clone)").ToArray();
        Assert.Equal(3, spots.Length);
        Assert.Equal(0, pager.Current);
        // Half-way across three pages selects page 1: the current spot is scaled 1 and the others
        // 0.6.
        pager.Scroller.normalizedPosition = new Vector2(0.5f, 0);
        Play.Run("wait 0.05");
        Assert.Equal(1, pager.Current);
        Assert.Equal(new[] { 0.6f, 1f, 0.6f }, spots.Select(s => s.transform.localScale.x));
        var changes = 0;
        // Moving to page 2 must fire the callback exactly once.
        pager.OnChangeCurrent = () => changes++;
        pager.Scroller.normalizedPosition = new Vector2(1f, 0);
        Play.Run("wait 0.1");
        Assert.Equal(2, pager.Current);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void ButtonPlaysPressClipsAndPlayAnimAfterADelayOrFades()
    {
        Play.Start();
        var go = new GameObject("button");
        go.SetActive(false);
        var group = go.AddComponent<CanvasGroup>();
        var button = go.AddComponent<ButtonAnims>();
        var anim = new GameObject("anim").AddComponent<Animation>();
        anim.transform.SetParent(go.transform);
        foreach (var clip in new[] { "btn_down", "btn_up", "btn_move" }) anim.AddClip(new AnimationClip { length = 0.3f }, clip);
        go.SetActive(true);
        button.OnPointerDown(new PointerEventData());
        Assert.Equal("btn_down", anim.Playing);
        button.OnPointerUp(new PointerEventData());
        Assert.Equal("btn_up", anim.Playing);
        // The returned 0.5 is the 0.2 s delay plus the 0.3 s clip length, and btn_up keeps playing
        // until the delay passes.
        Assert.Equal(0.5f, button.PlayAnim("btn_move", 0.2f), 3);
        Play.Run("wait 0.1");
        Assert.Equal("btn_up", anim.Playing);
        Play.Run("wait 0.15");
        Assert.Equal("btn_move", anim.Playing);
        // With animations disabled, PlayAnim fades the group out over 0.5 s instead, even for a
        // clip that was never added.
        button.DisableAnims();
        Assert.Equal(0.5f, button.PlayAnim("btn_leave", 0));
        Play.Run("wait 0.6");
        Assert.Equal(0f, group.alpha);
    }

    [Fact]
    public void AdsManagerIsOneObjectKeptAcrossScenes()
    {
        Play.Start();
        var ads = AdsManager.Instance;
        Assert.Same(ads, AdsManager.Instance);
        // After a scene load, the same instance exists and only one root object bears its name.
        SceneManager.LoadScene("game");
        Assert.Same(ads, AdsManager.Instance);
        Assert.Single(Engine.RootObjects, root => root.name == "AdsManager");
    }

    [Fact]
    public void DataStorageLoadsTheSameDataAtOnce()
    {
        Play.Start();
        DataStorage.Player.BestScores = 7;
        DataStorage.Player.Lang = SystemLanguage.German;
        Saver.DoSave();
        // Clearing the data and language before Load shows that everything is back as soon as Load
        // returns.
        DataStorage.Loaded = false;
        DataStorage.Player = null;
        Play.ForgetLanguage();
        DataStorage.Load();
        Assert.True(DataStorage.Loaded);
        Assert.Equal(7, DataStorage.Player.BestScores);
        Assert.Equal("Spielen", utils.Lang.Get("play"));
        // The language is shared, so it is reset to English for the tests that follow.
        utils.Lang.Instance.SetLang(SystemLanguage.English);
    }

    [Fact]
    public void CollidingPickStepsWithinItsLevel()
    {
        Play.NewGame(new string[0], (x, y) => false);
        DataStorage.Figures[2] = new List<FigModel> { Play.Shape("#####"), Play.Shape("###/###/###") };
        // The private score is set to 2400 so the pick may draw from harder levels, and the fixed
        // seed makes the rounds repeatable.
        typeof(GameWnd).GetField("_scoresVal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Play.Game, 2400);
        UnityEngine.Random.InitState(28);
        var harder = false;
        var log = Play.Run(() =>
        {
            for (var round = 0; round < 100; round++)
            {
                // Hiding all three figures and stepping one frame makes the game deal a new set.
                // Over 100 rounds at least one figure must come from outside level 0, with no
                // index error logged.
                foreach (var figure in Program.Figures()) figure.Hide();
                Engine.Frame(Program.FrameTime);
                harder |= Program.Figures().Any(f => !DataStorage.Figures[0].Contains(f.Model));
            }
        });
        Assert.DoesNotContain("OutOfRange", log);
        Assert.True(harder);
        Assert.Equal(3, Program.Figures().Select(f => f.Model).Distinct().Count());
    }
}
