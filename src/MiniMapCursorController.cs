using UnityEngine;

public class MiniMapCursorController : MonoBehaviour {

	public ShipController shipController;

	// Update is called once per frame
	void Update () {
		// shipController must be assigned, because it is read every frame.
		if (shipController.enabled) {
		}
	}
}
