/// <summary>
/// A colour palette; its number indexes GameManager.colourPalettes.
/// The settings menu steps through standard..nightmare, then space and shuffle (outside that range).
/// shuffle is never an index: it means the level's (or a shuffled) palette in GameManager.colorSet.
/// </summary>
public enum ColourPalette
{
	standard = 0,
	forest,
	waterfall,
	greyscale,
	nightmare,
	space,
	original,
	shuffle
}
