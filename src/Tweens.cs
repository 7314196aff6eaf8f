/*
 * Tween counts a timer down once registered with TimersManager and reports IsDone after the timer
 * drops below 0.001. TweenSequence takes added tweens off TimersManager and updates only the head
 * of its queue, dequeuing it when done, so the tweens run one after another.
 */
using System.Collections.Generic;
using UnityEngine;

class Tween : IHaveUpdate {

	bool _isAlive;
	protected float Timer;
	protected float Duration;

	public Tween(float tm) {
		Duration = tm;
		Timer = tm;
		TimersManager.Add(this);
	}

	public virtual void DoUpdate(float dt) {
		if (!_isAlive) {
			DoAlive();
		}
		Timer -= dt;
		if (Timer < 0.001f) {
			// Snapping to -1 makes IsDone true.
			Timer = -1;
		}
	}

	public bool IsDone {
		get { return Timer < 0f; }
	}

	public virtual void DoAlive() {
		_isAlive = true;
	}
}

class TweenSequence : IHaveUpdate {

	readonly Queue<Tween> _tweens = new Queue<Tween>();

	public TweenSequence() {
		TimersManager.Add(this);
	}

	public void DoUpdate(float dt) {
		if (IsDone) return;
		var cur = _tweens.Peek();
		cur.DoUpdate(dt);
		if (cur.IsDone) {
			_tweens.Dequeue();
		}
	}

	public TweenSequence Add(Tween tween) {
		_tweens.Enqueue(tween);
		if (_tweens.Count == 1) {
			tween.DoAlive();
		}
		TimersManager.Remove(tween);
		return this;
	}
	public bool IsDone {
		get { return _tweens.Count == 0; }
	}

}
