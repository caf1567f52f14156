using UnityEngine;

/// <summary>
/// Debug read-out: a counter code may change (the master counts down its full sends)
/// </summary>
public class FPSDisplay : MonoBehaviour {

	/// <summary>
	/// Static, so one value is shared across every instance and scene.
	/// </summary>
	public static int counter;
}
