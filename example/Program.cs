using System;
using System.Globalization;
using System.Linq;
using System.Text;
using ScoresStandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the player would and takes typed commands: wait S, click NAME,
/// drag I X Y, show, quit.
/// </summary>
internal static class Program
{
    public const float FrameTime = 1f / 60;

    /// <summary>The scores server's stand-in that the game's web requests reach.</summary>
    public static ScoresServer Scores { get; private set; }

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Run(line);
    }

    /// <summary>Starts the scores server's stand-in, routes web requests to it and loads the first scene.</summary>
    public static void Start()
    {
        Scores = new ScoresServer();
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy")))
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Scores.Port);
        Scenes.Register();
        SceneManager.LoadScene("loading");
    }

    public static void Run(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(string.Join(" ", words.Skip(1)));
                break;
            case "drag":
                Drag(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]));
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("commands: wait S, click NAME, drag I X Y, show, quit");
                break;
        }
    }

    public static void Wait(float seconds)
    {
        for (var t = 0f; t < seconds; t += FrameTime) Engine.Frame(FrameTime);
    }

    private static GameObject Screen
    {
        get
        {
            var screen = ScreenManager.CurManager == null ? null : ScreenManager.CurManager.CurScreen;
            return screen == null ? null : screen.gameObject;
        }
    }

    /// <summary>The visible object of that name, on the current screen first.</summary>
    public static T Find<T>(string name) where T : Component
    {
        var roots = Engine.RootObjects.ToList();
        if (Screen != null) roots.Insert(0, Screen);
        return roots.SelectMany(r => r.GetComponentsInChildren<T>()).FirstOrDefault(c => c.name == name);
    }

    public static void Click(string name)
    {
        var button = Find<Selectable>(name);
        if (button == null)
        {
            Console.WriteLine("no button " + name);
            return;
        }
        button.OnPointerDown(new PointerEventData());
        button.OnPointerUp(new PointerEventData());
        if (button is Button b) b.OnPointerClick(new PointerEventData());
    }

    public static FigureItem[] Figures()
    {
        return Screen == null || Screen.GetComponent<GameWnd>() == null ? new FigureItem[0]
            : Screen.GetComponentsInChildren<FigureItem>().Where(f => f.transform.parent.name == "figures").ToArray();
    }

    public static FigureElement[] Board()
    {
        return Find<GridLayoutGroup>("board").GetComponentsInChildren<FigureElement>();
    }

    /// <summary>Presses on offered figure i, moves it so that its first cell lies on board cell (x, y), releases.</summary>
    public static void Drag(int i, int x, int y)
    {
        var figures = Figures();
        if (i < 0 || i >= figures.Length || x < 0 || x > 9 || y < 0 || y > 9)
        {
            Console.WriteLine("no figure " + i + " or cell " + x + " " + y);
            return;
        }
        var figure = figures[i];
        Input.mousePosition = figure.transform.position;
        Input.SetMouseButton(true);
        figure.GetComponent<Selectable>().OnPointerDown(new PointerEventData());
        Engine.Frame(FrameTime);
        var drag = Find<FigureItem>("drag");
        if (drag == null) Console.WriteLine("figure " + i + " is not dragged");
        else Input.mousePosition = Board()[x + y * 10].ScreenPos() - (drag.GetAnchorPos() - (Vector2)Input.mousePosition);
        Engine.Frame(FrameTime);
        Input.SetMouseButton(false);
        figure.GetComponent<Selectable>().OnPointerUp(new PointerEventData());
        Engine.Frame(FrameTime);
    }

    /// <summary>The current screen's texts, visible buttons and nodes; on the game screen the board and figures.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        var screen = Screen;
        text.AppendLine("screen: " + (screen == null ? "loading" : screen.name));
        foreach (var root in screen == null ? Engine.RootObjects : new[] { screen })
            foreach (var t in root.GetComponentsInChildren<Transform>())
            {
                var go = t.gameObject;
                if (go.GetComponent<Text>() != null) text.AppendLine("text " + go.name + ": " + go.GetComponent<Text>().text);
                else if (go.GetComponent<Selectable>() != null && go.GetComponent<FigureItem>() == null) text.AppendLine("button " + go.name);
                else if (t.parent == screen?.transform && go.GetComponent<Graphic>() == null) text.AppendLine("node " + go.name);
                if (go.GetComponent<ColorStorage>() != null) text.AppendLine("color " + go.name + ": " + go.GetComponent<Graphic>().color);
                if (go.name.StartsWith("ico_") && go.GetComponent<Image>().sprite != null) text.AppendLine("image " + go.name + ": " + go.GetComponent<Image>().sprite.name);
            }
        if (Figures().Length == 0) return text.ToString();
        var board = Board();
        text.AppendLine("board:");
        for (var y = 0; y < 10; y++)
            text.AppendLine(string.Concat(board.Skip(y * 10).Take(10).Select(c => c.Vis ? '#' : '.')));
        var figures = Figures();
        for (var i = 0; i < figures.Length; i++)
        {
            var m = figures[i].Model;
            text.AppendLine("figure " + i + ": " + (figures[i].IsEmpty ? "-" : string.Join("/", Enumerable.Range(0, m.Height)
                .Select(r => string.Concat(m.Bits.Skip(r * m.Width).Take(m.Width).Select(b => b ? '#' : '.'))))));
        }
        return text.ToString();
    }
}
