/*
 * Reparents this object under the main camera at start, so it moves with the camera from then on.
 */
using UnityEngine;

public class DungeonCameraElement : MonoBehaviour
{
	void Start() {
		transform.parent = Camera.main.transform;
	}
}
