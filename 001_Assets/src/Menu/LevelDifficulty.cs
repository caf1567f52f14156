/// <summary>
/// Which random levels a run picks from; the names are text keys shown by the settings menu, which cycles 0..last
/// </summary>
public enum LevelDifficulty
{
	fullRandom = 0,
	easy,
	medium,
	hard
}
