/// <summary>
/// The "fun" option of the settings menu; enabled is the normal game
/// </summary>
public enum FunTypes
{
	enabled = 0,
	maximum,
	kawaii,
	lazy,
	rankedDiamond1,
	dizzying,
	nonEuclidean
}
