/// <summary>
/// Where a player is in character select; inactive (0) is a slot nobody has joined
/// </summary>
public enum CharacterSelectStates
{
	inactive = 0,
	controller,
	characterSelect,
	colourSelect,
	costumeSelect,
	ready
}
