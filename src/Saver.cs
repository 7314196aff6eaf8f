using System.Collections.Generic;
using System.IO;
using UnityEngine;
using utils;

/// <summary>
/// Keeps every wanter's node in one save file, keyed by its WanterName.
/// </summary>
internal class Saver {
    private static Saver _instance;

    private readonly List<IWantSave> _wanters = new List<IWantSave>();
    private readonly JSONNode _data;

    private static string FilePath {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    /// <summary>
    /// With reset the stored data is dropped; otherwise it is loaded from the save file.
    /// </summary>
    public Saver(bool reset) {
        _instance = this;
        _data = !reset && File.Exists(FilePath) ? JSON.Parse(File.ReadAllText(FilePath)) : new JSONNode();
    }

    public void AddWanter(IWantSave wanter) {
        _wanters.Add(wanter);
        wanter.Load(_data[wanter.WanterName] ?? new JSONNode());
    }

    public static void DoSave() {
        foreach (IWantSave wanter in _instance._wanters) {
            JSONNode node = new JSONNode();
            wanter.Save(node);
            _instance._data[wanter.WanterName] = node;
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, _instance._data.ToString());
    }
}
