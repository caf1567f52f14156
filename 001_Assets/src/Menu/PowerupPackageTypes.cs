/// <summary>
/// Which powerups boxes give; the names are text keys shown by the settings menu, which cycles 0..last
/// </summary>
public enum PowerupPackageTypes
{
	allPowerups = 0,
	pureSkill,
	mixed
}
