using System.Collections.Generic;
using UnityEngine;

internal interface IHaveUpdate {
    void DoUpdate(float dt);
    bool IsDone { get; }
}

/// <summary>
/// Drives every registered timer each frame and drops the done ones. Its object is made on first
/// use and kept across scenes.
/// </summary>
internal class TimersManager : ExtMonoBeh {
    private static TimersManager _instance;
    private static readonly List<IHaveUpdate> _timers = new List<IHaveUpdate>();

    public static void Add(IHaveUpdate timer) {
        if (_instance == null) {
            GameObject go = new GameObject("TimersManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<TimersManager>();
        }
        _timers.Add(timer);
    }

    public static void Remove(IHaveUpdate timer) {
        _timers.Remove(timer);
    }

    private void Update() {
        foreach (IHaveUpdate timer in _timers.ToArray()) {
            timer.DoUpdate(Time.deltaTime);
        }
        _timers.RemoveAll(timer => timer.IsDone);
    }
}
