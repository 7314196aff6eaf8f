/*
 * Holds another game's link and icon sprite. The icon downloads in a coroutine that strips
 * backslashes from the URL, and Icon stays unset if the download fails.
 */
using UnityEngine;
using System.Collections;
using utils;
using System.IO;

class OtherGame {
    public Sprite Icon;
    public string Url;

    public IEnumerator LoadPictureEnumerator(string url) {
        url = Utils.RemoveAll(url, '\\');
        Utils.Log(url);
        using (var www = new WWW(url)) {
            yield return www;

            Texture2D t = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (t != null) {
                Icon = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
