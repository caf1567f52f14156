/// <summary>
/// Build indices of the scenes the code loads or checks by number
/// </summary>
public enum scenes
{
	MenuPrimary = 2,		//The main menu, "MenuPress"
	MenuPlayerRecord = 3	//Character select: leaving it online records the players met
}
