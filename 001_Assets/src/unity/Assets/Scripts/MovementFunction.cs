/// <summary>
/// How a TimeMove segment moves: along its direction, round a centre point, or in a sine or cosine wave
/// </summary>
public enum MovementFunction
{
	linear = 0,
	circular,
	sin,
	cos
}
