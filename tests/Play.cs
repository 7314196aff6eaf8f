using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game in this process the way the host does, on a fresh engine and a save folder
/// of its own, and runs the host's typed commands, returning what they printed.
/// </summary>
internal static class Play
{
    private static bool _started;

    public static string DataPath { get { return Application.persistentDataPath; } }

    public static string SaveFile { get { return File.ReadAllText(Path.Combine(DataPath, "save.json")); } }

    /// <summary>
    /// Starts the game anew; with keepSave the last run's save folder and the scores server's scores
    /// stay, as after a restart.
    /// </summary>
    public static string Start(bool keepSave = false, bool toMenu = true)
    {
        Engine.Reset();
        ((IList)typeof(TimersManager).GetField("_timers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        typeof(RewardBasedVideoAd).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(FB).GetField("_token", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DataStorage.Loaded = false;
        ForgetLanguage();
        DataStorage.Figures.Clear();
        DataStorage.OtherGames.Clear();
        FacebookData.Users.Clear();
        Application.platform = RuntimePlatform.Android;
        UnityEngine.Random.InitState(7);
        if (!keepSave)
        {
            Application.persistentDataPath = Directory.CreateTempSubdirectory("bp").FullName;
            Program.Scores?.Reset();
        }
        return Run(() =>
        {
            if (_started) SceneManager.LoadScene("loading");
            else Program.Start();
            _started = true;
            Program.Wait(toMenu ? 2 : 0);
        });
    }

    public static string Run(params string[] commands)
    {
        return Run(() =>
        {
            foreach (var command in commands) Program.Run(command);
        });
    }

    public static string Run(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static string Show() { return Run("show"); }

    public static GameWnd Game { get { return (GameWnd)ScreenManager.CurManager.CurScreen; } }

    /// <summary>Starts a game with these shapes offered ("#./##": rows split by /) and these board cells filled.</summary>
    public static void NewGame(string[] shapes, Func<int, int, bool> filled)
    {
        Start();
        Run("click btn_play", "wait 1");
        var figures = Program.Figures();
        for (var i = 0; i < shapes.Length; i++) figures[i].Setup(Shape(shapes[i]));
        var board = Program.Board();
        for (var c = 0; c < 100; c++) board[c].Vis = filled(c % 10, c / 10);
    }

    /// <summary>
    /// Drops Lang's loaded table, so texts show their keys until the "lang" file is loaded again.
    /// </summary>
    public static void ForgetLanguage()
    {
        typeof(utils.Lang).GetField("_table", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(utils.Lang.Instance, null);
    }

    public static FigModel Shape(string shape)
    {
        var rows = shape.Split('/');
        var model = new FigModel(rows[0].Length, rows.Length);
        model.Bits = string.Concat(rows).Select(c => c == '#').ToArray();
        return model;
    }
}
