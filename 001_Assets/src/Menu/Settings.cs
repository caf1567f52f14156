/// <summary>
/// The option a settings menu row edits or shows
/// </summary>
public enum Settings
{
	difficulty,
	rounds,
	music,
	powerups,
	palette,
	language,
	fun,
	musicVol,
	sfxVol,
	voicesVol,
	music2
}
