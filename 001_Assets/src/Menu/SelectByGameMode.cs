/*
 * Selects the menu entry for the one-based game mode; out-of-range modes select the first entry.
 */
using UnityEngine;

public class SelectByGameMode : MonoBehaviour
{
	public MenuObject[] gotos;
	
	private void Start()
	{
		if (GameManager.instance.gameMode - 1 < 0 || GameManager.instance.gameMode - 1 >= gotos.Length)
			gotos[0].Select(null);
		else
			gotos[GameManager.instance.gameMode - 1].Select(null);
	}
}
