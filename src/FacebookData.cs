using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// The leaderboard's users, one entry a vid.
/// </summary>
internal static class FacebookData {
    public static readonly List<FacebookUserData> Users = new List<FacebookUserData>();

    public static void LoadUserInfo(string vid, UnityAction<FacebookUserData> onComplete) {
        if (GetUserInfo(vid) == null) {
            Users.Add(new FacebookUserData(vid, onComplete));
        }
    }

    public static FacebookUserData GetUserInfo(string vid) {
        return Users.Find(user => user.Vid == vid);
    }

    /// <summary>
    /// Best score first.
    /// </summary>
    public static void DoSort() {
        Users.Sort((a, b) => b.Scores.CompareTo(a.Scores));
    }
}
