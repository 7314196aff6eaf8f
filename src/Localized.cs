/*
 * Keeps a Text component showing the string for Key in the current language, polling each frame
 * and rewriting it when the language changes.
 */
using utils;
using UnityEngine;
using UnityEngine.UI;

class Localized : MonoBehaviour {

	public string Key;
	public int _curLang = -1;

	void Awake() {
		OnLangChanged();
	}

	void Update() {
		if (Lang.Instance != null && _curLang != (int) Lang.Instance.CurLang) {
			OnLangChanged();
		}
	}

	void OnLangChanged() {
		if (Lang.Instance == null) {
			return;
		}
		_curLang = (int) Lang.Instance.CurLang;
		var text = gameObject.GetComponent<Text>();
		if (text != null) {
			text.text = Lang.Get(Key);
		}
	}

}
