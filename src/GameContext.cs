using UnityEngine;
using utils;

/// <summary>
/// The game scene's screen manager: opens StartScreen, mutes sounds and plays the music as the
/// player's settings say.
/// </summary>
class GameContext : ScreenManager {
    private AudioSource _music;

    void Awake() {
        CurManager = this;
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
    }

    void Start() {
        SwitchScreen(StartScreen);
        PlayMusic("music");
    }

    public override bool IsSoundOn() {
        return DataStorage.Player.Sound;
    }

    /// <summary>
    /// An empty theme keeps the current one and only follows the music setting again.
    /// </summary>
    public override void PlayMusic(string theme) {
        if (!string.IsNullOrEmpty(theme)) {
            _music.clip = ResStorage.GetSound("sounds/" + theme);
        }
        if (!DataStorage.Player.Music) {
            _music.Stop();
        } else if (!_music.isPlaying) {
            _music.Play();
        }
    }
}
