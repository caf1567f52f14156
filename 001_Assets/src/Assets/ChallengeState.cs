/// <summary>
/// ChallengeManager states: 0 a fresh challenge, 1 waiting for the level, 2 running (timer on), End once it is over
/// </summary>
public static class ChallengeState
{
	public const int Start = 0;
	public const int End = 3;
}
