/*
 * Visible maps to the GameObject's active flag, Clone activates the object around the Utils.Clone
 * call and then restores the flag, and GetChild looks up a component by object name.
 */
using System.Linq;
using UnityEngine;

public class ExtMonoBeh : MonoBehaviour
{
	public bool Visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive (value); }
	}

	public GameObject Clone ()
	{
		bool originalVisible = Visible;
		if (!Visible)
			Visible = true;
		GameObject clone = Utils.Clone (gameObject);
		Visible = originalVisible;
		return clone;
	}

	public T Clone<T> () where T : Component
	{
		if (GetComponent<T> () != null)
		{
			GameObject clone = Clone ();
			return clone.GetComponent<T> ();
		}
		return null;
	}
	
	public T GetChild<T> (string name) where T : Component
	{
		// Inactive children are skipped, and the object's own component is included.
		T [] elements = gameObject.GetComponentsInChildren<T> ();
		return elements.FirstOrDefault (element => element.name == name);
	}
}
