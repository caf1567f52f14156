using UnityEngine;

/// <summary>
/// Scales global gravity while alive; restores the captured value on destroy.
/// </summary>
public class GravityOverride : MonoBehaviour {
	public Vector3 baseGravity;
	public float gravityMultiplier = 1;
	// Use this for initialization
	void Awake () {
		baseGravity = Physics.gravity;
	}
	
	// Update is called once per frame
	void Update () {
		Physics.gravity = baseGravity * gravityMultiplier;
	}

	void OnDestroy () {
		Physics.gravity = baseGravity;
	}
}
