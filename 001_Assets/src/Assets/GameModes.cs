/// <summary>
/// Game mode numbers beyond GameManager.gameMode's own (0 adventure, 1 run, 2 king of the hill, 3 arena, 4 colourmaster, 5 bowhemoth)
/// </summary>
public enum GameModes
{
	Space = 6,	//The space adventure's mode poster (GameManager.spaceAdventure)
	Online = 7	//Never a gameMode value: online play is NetworkManager.instance
}
