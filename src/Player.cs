/*
 * Holds the player's saved settings and best score and reads and writes them as JSON fields under
 * the saver name "player". Load restores each field with a default, narrows the language to a
 * supported set and discards the best score unless its stored MD5 check matches. Save writes the
 * fields plus that check, and it pushes a new best score to the scores server when a vid is set.
 */
using utils;
using UnityEngine;

class Player : IWantSave {
    public int BestScores;
    public int Rotations;
    public string Vid;
    public bool Sound;
    public bool Music;
    public SystemLanguage Lang;
    public bool OffAdv;
    private int _syncedScores = 0;

    public Player() {
        WanterName = "player";
    }

    public override void Load(JSONNode data) {
        BestScores = data.GetInt("scores", 0);
        // Rotations defaults to 10 when absent, while scores defaults to 0.
        Rotations = data.GetInt("rots", 10);
        Vid = data.GetKey("vid", string.Empty);
        Sound = data.GetBool("sound", true);
        Music = data.GetBool("music", true);
        OffAdv = data.GetBool("offadv", false);
        var lan = Application.systemLanguage;
        // Both Chinese variants fold into plain Chinese so they match the supported list below; a
        // saved "lang" value overrides the system language.
        if (lan == SystemLanguage.ChineseSimplified || lan == SystemLanguage.ChineseTraditional) {
            lan = SystemLanguage.Chinese;
        }
        Lang = data.GetEnum<SystemLanguage>("lang", lan);
        if (Lang != SystemLanguage.French
           && Lang != SystemLanguage.Japanese
           && Lang != SystemLanguage.Russian
           && Lang != SystemLanguage.English
           && Lang != SystemLanguage.Chinese
           && Lang != SystemLanguage.Italian
           && Lang != SystemLanguage.German) {
            Lang = SystemLanguage.English;
        }
        utils.Lang.Instance.SetLang(Lang);
        var skey = data.GetKey("skey", string.Empty);
        // A best score is reset to 0 when the salted MD5 of the scores and rotations doesn't match
        // the saved skey. For example, editing scores from 500 to 900 without recomputing skey
        // makes it load as 0.
        if (Utils.Md5Sum("YOUR_SCORE_SALT_1" + BestScores + "YOUR_SCORE_SALT_2" + Rotations) != skey) {
            BestScores = 0;
        }
    }

    public override void Save(JSONNode data) {
        data.Add("scores", BestScores);
        data.Add("rots", Rotations);
        data.Add("vid", Vid);
        data.Add("sound", Sound);
        data.Add("music", Music);
        data.Add("lang", Lang.ToString());
        data.Add("offadv", OffAdv);
        var skey = Utils.Md5Sum("YOUR_SCORE_SALT_1" + BestScores + "YOUR_SCORE_SALT_2" + Rotations);
        data.Add("skey", skey);

        // _syncedScores starts at 0 for each new Player, so the first save with a positive best
        // and a vid sends it; later saves send only when the best score rises.
        if (!string.IsNullOrEmpty(Vid) && _syncedScores < BestScores) {
            _syncedScores = BestScores;
            Server.GetRequest("http://scores.example/bp?w=save&vid=" + Vid + "&s=" + BestScores + "&r=" + Rotations + "&token=" + skey, null);
        }
    }
}
