/*
 * Checks two rules: a best score changed by hand in save.json loads as zero, and Lang returns the
 * key itself for a text its table lacks.
 */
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

    [Fact]
    public void ScoreChangedInTheSaveLoadsAsZero()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("bp").FullName;
        Reload().BestScores = 420;
        Saver.DoSave();
        var file = Path.Combine(Application.persistentDataPath, "save.json");
        // Only the score's text changes, so the expected 0 rather than 9999 comes from that edit
        // alone.
        File.WriteAllText(file, File.ReadAllText(file).Replace("420", "9999"));
        Assert.Equal(0, Reload().BestScores);
    }

    [Fact]
    public void LangFallsBackToTheKey()
    {
        DataStorage.Load();
        Lang.Instance.SetLang(SystemLanguage.Russian);
        Assert.Equal("Играть", Lang.Get("play"));
        Assert.Equal("no_such_text", Lang.Get("no_such_text"));
        // Sets English back so that later tests, which run one at a time, see English texts.
        Lang.Instance.SetLang(SystemLanguage.English);
    }
}
