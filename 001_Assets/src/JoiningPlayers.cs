using UnityEngine;

/// <summary>
/// On the level object named "JoiningPlayers": shows, in their colour, the sign of a player who joins mid-game
/// (they run from the next level on)
/// </summary>
public class JoiningPlayers : MonoBehaviour {

	public SpriteRenderer[] playerSigns;		//One a player

	/// <summary>
	/// playerNum indexes playerSigns directly, so it must be below the array's length.
	/// </summary>
	public void Join(int playerNum) {
		playerSigns[playerNum].color = GameManager.instance.GetComponent<CostumesManager>().GetColor(playerNum);
		playerSigns[playerNum].enabled = true;
	}
}
