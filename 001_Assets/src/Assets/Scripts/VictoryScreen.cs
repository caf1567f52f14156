using UnityEngine;

/// <summary>
/// Marks the victory screen scene: while one exists, pop-ups use the overlay layer and online player counts are left alone
/// </summary>
public class VictoryScreen : MonoBehaviour {
}
