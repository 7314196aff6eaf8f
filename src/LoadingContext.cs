/*
 * Loading screen that animates a row of progress images every 0.05 s. Once DataLoader reports that
 * it has loaded, it loads the figures over several frames and then switches to the "game" scene
 * asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

class LoadingContext : ScreenManager {
    private Text _loading;
    private float _pntTimer;
    private Image[] _progress;
    private bool _waitDataLoader = true;
    /// <summary>
    /// Index of the fully opaque image; because it starts at 10, the progress group must hold at
    /// least 11 images.
    /// </summary>
    private int _fullIdx = 10;

    void Awake() {
        _loading = GetChild<Text>("txt_loading");
        _progress = GetChild<GridLayoutGroup>("progress").GetComponentsInChildren<Image>();
    }

    void Update() {
        _pntTimer -= Time.deltaTime;
        if (_pntTimer < 0.0f) {
            _pntTimer = 0.05f;
            {
                var color = _progress[_fullIdx].color;
                color.a = 1.0f;
                _progress[_fullIdx].color = color;   
            }
            // Walking downward, each image takes the next image's alpha minus 0.1, with a floor of
            // 0.1. With the full index at 3, images 2, 1 and 0 get 0.9, 0.8 and 0.7, which gives a
            // fading trail behind the bright image.
            for (int i = _progress.Length - 1; i >= 0; i--) {
                var color = _progress[i].color;
                if (_fullIdx != i) {
                    color.a = _progress[(i + 1) % _progress.Length].color.a - 0.1f;
                    if (color.a < 0.1f) {
                        color.a = 0.1f;
                    }
                }
                _progress[i].color = color;
            }
            _fullIdx = (_fullIdx + 1) % _progress.Length;
        }

        if (_waitDataLoader) {
            if (DataLoader.IsLoaded) {
                _waitDataLoader = false;
                StartCoroutine(LoadGameAsync());
            }
        }
    }

    IEnumerator LoadGameAsync() {
        // Figures.Load is called once per frame for as long as it returns true.
        while(GetComponentInChildren<Figures>().Load()) {
            yield return new WaitForEndOfFrame();
        }

        SceneManager.LoadSceneAsync("game");
    }
}
