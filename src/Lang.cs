using UnityEngine;

namespace utils {
    /// <summary>
    /// Texts of the current language, read from the "lang" data file: one table a language.
    /// </summary>
    public class Lang {
        private JSONNode _table;

        public Lang() {
            Instance = this;
            CurLang = SystemLanguage.English;
        }

        public static Lang Instance { get; private set; }

        public SystemLanguage CurLang { get; private set; }

        public void Load() {
            _table = JSON.Parse(Resources.Load<TextAsset>("lang").text);
        }

        public void SetLang(SystemLanguage lang) {
            CurLang = lang;
        }

        /// <summary>
        /// The key itself when the current language has no text for it.
        /// </summary>
        public static string Get(string key) {
            JSONNode texts = Instance._table == null ? null : Instance._table[Instance.CurLang.ToString()];
            return texts == null ? key : texts.GetKey(key, key);
        }
    }
}
