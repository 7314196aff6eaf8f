/*
 * Deactivates every GameObject listed in Nodes when HideAll is called.
 */
using UnityEngine;

class NodeStorage : MonoBehaviour {

	public GameObject[] Nodes;

	public void HideAll() {
		for (var i = 0; i < Nodes.Length; i++) {
			Nodes[i].SetActive(false);
		}
	}
}
