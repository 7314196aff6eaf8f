using System.IO;
using UnityEngine;
using utils;
using Xunit;

public class RulesTests
{
    private static Player Reload()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DataStorage).TypeHandle);
        var player = new Player();
        new Saver(false).AddWanter(player);
        return player;
    }

    private static Player SavedPlayer()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("bp").FullName;
        var player = Reload();
        player.BestScores = 420;
        player.Rotations = 3;
        player.Sound = false;
        player.Lang = SystemLanguage.French;
        Saver.DoSave();
        return player;
    }

    [Fact]
    public void SaverRoundTripsThePlayer()
    {
        SavedPlayer();
        var player = Reload();
        Assert.Equal(420, player.BestScores);
        Assert.Equal(3, player.Rotations);
        Assert.False(player.Sound);
        Assert.True(player.Music);
        Assert.Equal(SystemLanguage.French, player.Lang);
    }

    [Fact]
    public void ScoreChangedInTheSaveLoadsAsZero()
    {
        SavedPlayer();
        var file = Path.Combine(Application.persistentDataPath, "save.json");
        File.WriteAllText(file, File.ReadAllText(file).Replace("420", "9999"));
        Assert.Equal(0, Reload().BestScores);
    }

    [Fact]
    public void RotateTurnsAQuarterClockwise()
    {
        var model = Play.Shape("###/#..");
        model.Rotate();
        Assert.Equal((2, 3), (model.Width, model.Height));
        Assert.Equal(Play.Shape("##/.#/.#").Bits, model.Bits);
        for (var i = 0; i < 3; i++) model.Rotate();
        Assert.Equal(Play.Shape("###/#..").Bits, model.Bits);
    }

    [Fact]
    public void LangFallsBackToTheKey()
    {
        DataStorage.Load();
        Lang.Instance.SetLang(SystemLanguage.Russian);
        Assert.Equal("Играть", Lang.Get("play"));
        Assert.Equal("no_such_text", Lang.Get("no_such_text"));
        Lang.Instance.SetLang(SystemLanguage.English);
    }
}
