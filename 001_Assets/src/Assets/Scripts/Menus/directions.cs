/// <summary>
/// The way a menu jump goes, which picks its sound
/// </summary>
public enum directions
{
	/// <summary>
	/// Values follow declaration order from 0, so reordering changes stored or cast values.
	/// </summary>
	forward,
	back,
	up,
	down,
	left,
	right
}
