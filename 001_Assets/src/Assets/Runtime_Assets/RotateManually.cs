/*
 * Turns the object about its own position on the Z axis while key 1 or 2 is held, by rotationSpeed
 * degrees each frame, and stops once currentRotation, a running count, reaches 0 or maxAngle.
 */
using UnityEngine;

public class RotateManually : MonoBehaviour {
	bool goingLeft = false;
	bool goingRight = false;
	public float maxAngle = 180;
	public float rotationSpeed = 1;

	float currentRotation;

	void Start() {
		// Starting at the midpoint gives half the range each way, e.g. maxAngle 180 allows 90
		// degrees either side.
		currentRotation = maxAngle/2;
	}
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			goingLeft = true;
			goingRight = false;
		}
		if (Input.GetKeyDown(KeyCode.Alpha2)) {
			goingLeft = false;
			goingRight = true;
		}
		if (Input.GetKeyUp(KeyCode.Alpha1)) {
			goingLeft = false;
		}
		if (Input.GetKeyUp(KeyCode.Alpha2)) {
			goingRight = false;
		}
		
		if (goingLeft && currentRotation > 0) {
			transform.RotateAround(transform.position, Vector3.forward, rotationSpeed);
			currentRotation -= rotationSpeed;
		}
		else if (goingRight && currentRotation < maxAngle) {
			transform.RotateAround(transform.position, Vector3.back, rotationSpeed);
			currentRotation += rotationSpeed;
		}
		
	}
}
