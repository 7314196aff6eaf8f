/*
 * Holds one Facebook user's vid, first name, avatar and score, filled by a chain of Graph API
 * calls. The constructor calls Update, which, when logged in, requests first_name. OnUserInfo
 * parses that reply; the JSON Update then sets Name and requests the picture URL, and OnAvatarLoad
 * downloads the image through DataLoader's coroutine. The stored callback fires when the chain
 * ends, with or without data. When not logged in, nothing is requested and IsActive stays false.
 */
using System.Collections;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using utils;
using System.IO;

class FacebookUserData {
    public string Vid;
    public string Name;
    public Sprite Avatar;
    public int Scores = 0;
    public bool IsFriend;
    public bool IsActive;
    UnityAction<FacebookUserData> _onComplete;

    public FacebookUserData(string vid, UnityAction<FacebookUserData> onComplete) {
        Vid = vid;
        IsActive = false;
        Update(onComplete);
    }

    public void Update(UnityAction<FacebookUserData> onComplete) {
        // Replaces any earlier callback, so only the latest caller is notified.
        _onComplete = onComplete;
        if (FB.IsLoggedIn) {
            IsActive = true;
            FB.API("/" + Vid + "?fields=first_name", HttpMethod.GET, OnUserInfo);
        }
    }

    private void OnUserInfo(IGraphResult result) {
        Utils.Log(result.RawResult);
        var node = JSON.Parse(result.RawResult);
        Update(node);
    }

    IEnumerator LoadPictureEnumerator(string url) {
        // Every backslash is stripped from the URL before downloading; a failed download keeps the
        // previous Avatar, and the callback still runs.
        url = Utils.RemoveAll(url, '\\');
        Utils.Log(url);
        using (var www = new WWW(url)) {
            yield return www;

            Texture2D t = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (t != null) {
                Avatar = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            }
        }
        if (_onComplete != null) {
            _onComplete(this);
        }
    }

    void OnAvatarLoad(IGraphResult result) {
        Utils.Log("OnAvatarLoad result: " + result.RawResult);
        // An error result ends the chain here without calling the callback.
        if (result.Error != null) {
            return;
        }
        var node = JSON.Parse(result.RawResult)["data"];

        if (node["url"] != null && DataLoader.Instance != null) {
            DataLoader.Instance.StartCoroutine(LoadPictureEnumerator(node["url"].Value));
        } else {
            if (_onComplete != null) {
                _onComplete(this);
            }
        }
    }

    void Update(JSONNode data) {
        // A response lacking "id" finishes the chain at once and leaves Name unchanged.
        if (data["id"] != null) {
            Name = data.GetKey("first_name", string.Empty);
            FB.API("/" + Vid + "/picture?g&width=128&height=128&redirect=false", HttpMethod.GET, OnAvatarLoad);
        } else {
            if (_onComplete != null) {
                _onComplete(this);
            }
        }
    }
}
