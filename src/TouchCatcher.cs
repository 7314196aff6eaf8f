/*
 * Exposes the Button's protected pressed state through the public IsDown.
 */
using UnityEngine.UI;

class TouchCatcher : Button {

	public bool IsDown() {
		return IsPressed();
	}
}
