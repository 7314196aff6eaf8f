/*
 * Shows one indicator spot per page of a ScrollRect and enlarges the spot of the page in view.
 * Each frame, Update derives the page count and current page from the content and viewport sizes.
 * It rebuilds the spots through Setup when the count changes and passes the page to Highlight,
 * which fires OnChangeCurrent.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

class Pager : ExtMonoBeh {

	GameObject _sample;
	readonly List<Image> _spots = new List<Image>();
	float _pageSize = -1;
	int _highlight = -1;

	public ScrollRect Scroller;

	public Action OnChangeCurrent;

	void Awake() {
		if (_sample != null) {
			return;
		}
		_sample = GetChild<Image>("spot").gameObject;
		_sample.SetActive(false);
	}

	void Setup(int count) {
		_sample.SetActive(true);
		// Spots are only ever added, never destroyed; those beyond count are just deactivated.
		var max = Math.Max(_spots.Count, count);
		for (var i = 0; i < max; i++) {
			if (i >= _spots.Count) {
				var spot = _sample.Clone<Image>();
				_spots.Add(spot);
			}
			_spots[i].gameObject.SetActive(i < count);
		}
		_sample.SetActive(false);
	}

	public void Highlight(int idx) {
		if (idx > _spots.Count - 1) {
			idx = _spots.Count - 1;
		}
		if (idx < 0) {
			idx = 0;
		}
		// Compared after clamping; OnChangeCurrent fires only when the index changes.
		if (_highlight == idx) {
			return;
		}
		_highlight = idx;
		for (var i = 0; i < _spots.Count; i++) {
			_spots[i].transform.localScale = Vector3.one * (i == idx ? 1f : 0.6f);
		}
		if (OnChangeCurrent != null) {
			OnChangeCurrent();
		}
	}

	public int Current {
		get { return _highlight; }
	}

	void Update() {
		if (Scroller != null) {
			if (Scroller.horizontal) {
				if (_pageSize < 0) {
					_pageSize = Scroller.GetComponent<RectTransform>().rect.width;
				}
				// The 0.9 rounds up near-whole counts: a viewport of 400 and content of 1000 give
				// 3.4, so 3 pages.
				var count = (int)(0.9f + Scroller.content.sizeDelta.x / _pageSize);
				if (count != _spots.Count) {
					Setup(count);
				}
				var rat = _pageSize / Scroller.content.sizeDelta.x;
				// With rat 0.4, a normalizedPosition of 0.5 gives page 1, and a position of 1
				// gives page 2.
				Highlight((int) (Scroller.normalizedPosition.x / rat));
			} else {
				if (_pageSize < 0) {
					_pageSize = Scroller.GetComponent<RectTransform>().rect.height;
				}
				var count = (int)(0.9f + Scroller.content.sizeDelta.y / _pageSize);
				if (count != _spots.Count) {
					Setup(count);
				}
				var rat = _pageSize / Scroller.content.sizeDelta.y;
				Highlight((int) (Scroller.normalizedPosition.y / rat));
			}
		}
	}
}
