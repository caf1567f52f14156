using UnityEngine;

/// <summary>
/// The cursor of a player who is off-screen: stays at the screen's edge nearest the player, pointing at them,
/// and goes once the player is gone
/// </summary>
public class LookAtPlayer : MonoBehaviour {

	private const float margin = 1.5f;		//Distance kept from the screen's edge

	private GameObject player;

	public void Initialize(GameObject newPlayer) {
		player = newPlayer;
	}

	void LateUpdate () {
		// A destroyed player compares equal to null, so the cursor removes itself.
		if (!player) {
			Destroy(gameObject);
			return;
		}
		Vector3 cam = Camera.main.transform.position;
		Vector3 target = player.transform.position;
		// The cursor stays inside the camera's 45 by 25 area, less the margin. So x stays within
		// cam.x ± 21 and y within cam.y ± 11.
		transform.position = new Vector3(Mathf.Clamp(target.x, cam.x - 22.5f + margin, cam.x + 22.5f - margin),
			Mathf.Clamp(target.y, cam.y - 12.5f + margin, cam.y + 12.5f - margin), transform.position.z);
		Vector3 direction = target - transform.position;
		direction.z = 0;
		// Once the player is inside that area, the cursor sits on them and direction is zero. It
		// keeps its last rotation.
		if (direction != Vector3.zero) {
			transform.rotation = Quaternion.FromToRotation(Vector3.up, direction);
		}
	}
}
