using UnityEngine;

public class ConstantRotate : MonoBehaviour {

	public float rotateSpeed = 360 * 4; // give this rotateSpeed degrees per second
	
	// Update is called once per frame
	void Update ()
	{
		float lastRot = transform.localRotation.eulerAngles.z;
		// The default of 1440 degrees per second is four full turns each second.
		lastRot += rotateSpeed * Time.deltaTime;

		transform.localRotation = Quaternion.Euler(0, 0, lastRot);
	}
}
