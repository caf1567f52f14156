/// <summary>
/// A colour of a palette: its number indexes ColourSet.colours
/// </summary>
public enum PaletteColours
{
	background = 0,
	accentBG,
	highlight,
	bloodySpace
}
