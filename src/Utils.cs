using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

internal static class Utils {
    public static void Log(string message) {
        Debug.Log(message);
    }

    public static string RemoveAll(string text, char c) {
        return text.Replace(c.ToString(), string.Empty);
    }

    /// <summary>
    /// The copy is a sibling of the original.
    /// </summary>
    public static GameObject Clone(GameObject original) {
        return Clone(original, original.transform.parent);
    }

    public static GameObject Clone(GameObject original, Transform parent) {
        return Object.Instantiate(original, parent);
    }

    public static T Clone<T>(this GameObject original) where T : Component {
        return Clone(original).GetComponent<T>();
    }

    /// <summary>
    /// Grows the pool with copies of the sample, shows its first count items and hides the rest and
    /// the sample.
    /// </summary>
    public static void ResizePool<T>(List<T> pool, T sample, int count) where T : Component {
        while (pool.Count < count) {
            pool.Add(Clone(sample.gameObject).GetComponent<T>());
        }
        for (int i = 0; i < pool.Count; i++) {
            pool[i].gameObject.SetActive(i < count);
        }
        sample.gameObject.SetActive(false);
    }

    public static void ResizePool(List<GameObject> pool, GameObject sample, int count) {
        while (pool.Count < count) {
            pool.Add(Clone(sample));
        }
        for (int i = 0; i < pool.Count; i++) {
            pool[i].SetActive(i < count);
        }
        sample.SetActive(false);
    }

    public static T GetChild<T>(GameObject parent, string name) where T : Component {
        return parent.GetComponentsInChildren<T>().FirstOrDefault(element => element.name == name);
    }

    public static string Md5Sum(string text) {
        using (MD5 md5 = MD5.Create()) {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }
    }

    public static int Parse(string text) {
        int value;
        return int.TryParse(text, out value) ? value : 0;
    }

    /// <summary>
    /// Captures the screen to a file and hands the file on to the platform.
    /// </summary>
    public static void ShareScreen() {
        const string file = "share.png";
        ScreenCapture.CaptureScreenshot(file);
        Application.OpenURL("file://" + System.IO.Path.Combine(Application.persistentDataPath, file));
    }
}
