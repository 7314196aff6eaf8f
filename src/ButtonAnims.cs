/*
 * Extends a UI Button so presses play the "btn_down" and "btn_up" clips on a child Animation. That
 * child is put back to unit scale and zero offset when the button is enabled, disabled or left
 * pressed. PlayAnim plays a named clip, optionally after a delay, and returns how long it takes;
 * with no usable clip it fades a CanvasGroup instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
class ButtonAnims : Button {

	Animation _anims;
	CanvasGroup _group;
	bool _isDown;

	[System.Serializable]
	public class ClickAction {
		public string Action;
	}

	/// <summary>
	/// What a click asks of the screen, set by the scene.
	/// </summary>
	public ClickAction Click = new ClickAction();

	protected override void Awake() {
		base.Awake();
		_anims = GetComponentInChildren<Animation>();
		if (_anims != null) {
			_anims.transform.localScale = Vector3.one;
			_anims.transform.localPosition = Vector3.zero;
		}
		_group = GetComponent<CanvasGroup>();
		_isDown = false;
	}

	public override void OnPointerDown(PointerEventData eventData) {
		base.OnPointerDown(eventData);
		if (!interactable) return;
		// A down clip that is already running is not restarted.
		if (_anims != null && _anims.enabled && !_anims.isPlaying) {
			_anims.Play("btn_down");
		}
		_isDown = true;
	}

	protected override void OnEnable() {
		base.OnEnable();
		if ((_anims != null) && _anims.enabled) {
			_anims.transform.localScale = Vector3.one;
			_anims.transform.localPosition = Vector3.zero;
			_isDown = false;
		}
	}

	protected override void OnDisable() {
		base.OnDisable();
		if (_anims != null) {
			_anims.transform.localScale = Vector3.one;
			_anims.transform.localPosition = Vector3.zero;
		}
		_isDown = false;
	}

	public override void OnPointerUp(PointerEventData eventData) {
		base.OnPointerUp(eventData);
		if (!interactable) return;
		if (_anims != null && _anims.enabled) {
			_anims.Play("btn_up");
		}
		_isDown = false;
	}

	public void DisableAnims() {
		_anims = null;
	}

	public bool Visible {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	/// <summary>
	/// Polls the left mouse button to clear a press that OnPointerUp did not reset, for example
	/// when the button became non-interactable while held.
	/// </summary>
	void Update() {
		if (_isDown && !Input.GetMouseButton(0) && _anims != null) {
			_anims.transform.localScale = Vector3.one;
			_anims.transform.localPosition = Vector3.zero;
			_isDown = false;
		}
	}

	public float PlayAnim(string clip, float delay, bool hide = false) {
		if (_anims != null && _anims.enabled && _anims.GetClip(clip) != null) {
			if (delay > 0) {
				if (hide) {
					Visible = false;
				}
				var tween = new TweenWait(delay, arg0 => {
					if (hide) {
						Visible = true;
					}
					_anims.Play(clip);
				});
				tween.DoAlive();
			}
			else {
				_anims.Play(clip);
			}
			// Total time: a 0.3 s clip after a 0.2 s delay returns 0.5.
			return _anims[clip].length + delay;
		}
		if (_group != null) {
			// Alpha starts at 0 for "btn_move" (target 1) and at 1 for any other name (target 0);
			// the returned 0.5 is the duration given to TweenFade.
			_group.alpha = (clip == "btn_move" ? 0 : 1);
			(new TweenFade(0.5f, _group, clip == "btn_move" ? 1 : 0)).DoAlive();
			return 0.5f;
		}
		return 0;
	}
}
