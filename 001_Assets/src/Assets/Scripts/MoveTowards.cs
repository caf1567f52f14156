using UnityEngine;

/// <summary>
/// Flies this object to a target at a speed, and removes it on arrival if asked (a colourmaster ability going back to its button)
/// </summary>
public class MoveTowards : MonoBehaviour {

	private GameObject target;
	private float speed;
	private bool destroyOnArrival;

	public void Initialize(GameObject newTarget, float newSpeed, bool newDestroyOnArrival) {
		target = newTarget;
		speed = newSpeed;
		destroyOnArrival = newDestroyOnArrival;
	}

	void Update () {
		if (!target) {
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
		if (destroyOnArrival && transform.position == target.transform.position) {
			Destroy(gameObject);
		}
	}
}
