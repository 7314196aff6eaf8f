/*
 * Persistent singleton that drives startup: it waits for DataStorage to finish loading, starts the
 * Facebook SDK, then sends a chain of requests to the scores server whose JSON answers fill the
 * FacebookData rankings and the other-games list. LoadingContext polls IsLoaded to know when to
 * continue. Every exception logged anywhere in the app is forwarded through Utils.Log with the
 * bundle version attached.
 */
using UnityEngine;
using System.Collections;
using utils;
using Facebook.Unity;

class DataLoader : ExtMonoBeh {
    /// <summary>
    /// Static, so the last reported exception text outlives any one instance; it is used to drop
    /// immediate repeats.
    /// </summary>
    private static string _prevException = string.Empty;

    public static DataLoader Instance { get; private set; }
    /// <summary>
    /// Reads the singleton, so it only gives a meaningful answer once Awake has assigned Instance.
    /// </summary>
    public static bool IsLoaded { 
        get { return Instance._isLoaded; } 
    }

    private Server _server;
    bool _isLoaded;

	// Use this for initialization
	void Awake () {
        // A second copy destroys its own object at once, so only the first instance keeps running
        // and stays subscribed to log messages.
        if (Instance != null) {
            DestroyImmediate(this.gameObject);
                return;
        }
        
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
        Application.logMessageReceived += HandleException;

        _server = new Server();
        _server.SetManager(this);

        StartCoroutine(LoadAsync());
	}

    /// <summary>
    /// The steps run in a fixed order: storage comes first because OnFacebookInit reads
    /// DataStorage.Player, then the SDK starts, then the other-games request goes out.
    /// </summary>
    IEnumerator LoadAsync() {
        StartCoroutine(DataStorage.LoadAsync());
        while(!DataStorage.Loaded) {
            yield return new WaitForEndOfFrame();
        }
        FB.Init(OnFacebookInit);
        yield return new WaitForEndOfFrame();
        InitInaps();
        yield return new WaitForEndOfFrame();
        Server.GetRequest("http://scores.example/bp?w=other&vid=unknown", OnOtherLoaded);
        // This is set as soon as the request is sent, not when its answer arrives, so loading
        // counts as done before the other-games list is filled.
        _isLoaded = true;
    }

    void Start() {
        InitInaps();
	}

    public void HandleException(string condition, string stackTrace, LogType type) {
        if (type == LogType.Exception) {
            var newException = " exception:" + condition + " stackTrace:" + stackTrace;
            // Only the immediately previous message is compared, so A, A, B logs A once and B
            // once, while A, B, A logs all three.
            if (newException != _prevException) {
                _prevException = newException;
                var buffer = "user:";
                buffer += " ver:" + CurrentBundleVersion.Version;
                Utils.Log(buffer + newException);
            }
        }
    }

    void InitInaps() {

    }

    void Update() {

    }

    void OnApplicationPause(bool pauseStatus) {
        // pauseStatus false means the app is resuming; the activation call is skipped until
        // FB.Init has completed.
        if (!pauseStatus) {
            if (FB.IsInitialized) {
                FB.ActivateApp();
            }
        }
    }

    void OnFacebookInit() {
        FB.ActivateApp();

        // Restores a saved login: once the player's FacebookData entry loads, the local best score
        // is attached to it and the rankings are sorted again.
        if (!string.IsNullOrEmpty(DataStorage.Player.Vid) && FB.IsLoggedIn) {
            FacebookData.LoadUserInfo(DataStorage.Player.Vid, x => {
                x.Scores = DataStorage.Player.BestScores;
                FacebookData.DoSort();
            });
        }

        // A live SDK session with no stored vid is ended, so the session and the saved vid never
        // disagree.
        if (FB.IsLoggedIn && string.IsNullOrEmpty(DataStorage.Player.Vid)) {
            FB.LogOut();
        }
        
        var vid = !string.IsNullOrEmpty(DataStorage.Player.Vid) ? DataStorage.Player.Vid : "unknown";
        Server.GetRequest("http://scores.example/bp?w=top3&vid=" + vid, OnTop3Loaded);
    }

    /// <summary>
    /// Handles the top3 answer and then chains the top100 request; a missing "data" node stops the
    /// chain here.
    /// </summary>
    void OnTop3Loaded(JSONNode answer) {
        var top3 = answer["data"];
        if (top3 == null) {
            return;
        }
        var top100 = top3.GetArray("top3");
        // An entry with no vid uses an empty string and one with no score uses 0; sorting runs
        // once, after all the scores are set.
        for (int i = 0; i < top100.Count; i++) {
            var vid = top100[i].GetKey("vid", string.Empty);
            FacebookData.LoadUserInfo(vid, null);
            var faceData = FacebookData.GetUserInfo(vid);
            faceData.Scores = top100[i].GetInt("score", 0);
        }
        FacebookData.DoSort();
        var vid1 = !string.IsNullOrEmpty(DataStorage.Player.Vid) ? DataStorage.Player.Vid : "unknown";
        Server.GetRequest("http://scores.example/bp?w=top100&vid=" + vid1, OnTop100Loaded);
    }

    void OnTop100Loaded(JSONNode answer) {
        var top100 = answer["data"];
        if (top100 == null) {
            return;
        }
        var top1002 = top100.GetArray("top100");
        for (int i = 0; i < top1002.Count; i++) {
            var vid = top1002[i].GetKey("vid", string.Empty);
            FacebookData.LoadUserInfo(vid, null);
            var faceData = FacebookData.GetUserInfo(vid);
            faceData.Scores = top1002[i].GetInt("score", 0);
        }
        FacebookData.DoSort();
    }

    /// <summary>
    /// Passes the "games" array to DataStorage, which creates one OtherGame for each entry.
    /// </summary>
    void OnOtherLoaded(JSONNode answer) {
        var top100 = answer["data"];
        if (top100 == null) {
            return;
        }
        var ar = top100.GetArray("games");
        DataStorage.LoadOtherGames(ar);
    }
}
