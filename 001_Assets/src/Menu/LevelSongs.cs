/// <summary>
/// The songs the settings menu can pick: each name is the song's name and its unlock "MUS_" + name
/// </summary>
public enum LevelSongs
{
	MainMenuLoop,
	MainLoop,
	MainChill,
	ForestGroove,
	ForestParty,
	ForestChill,
	IslandGroove,
	IslandParty,
	IslandChill,
	PrisonGroove,
	PrisonParty,
	PrisonChill,
	NightmareGroove,
	NightmareParty,
	NightmareChill,
	SaturaTheme,
	TheBowhemoth,
	WinterLoop,
	RunbowRaveIntro,
	AnimeIntro,
	SpaceGrooveIntro,
	SpacePartyIntro,
	SpaceBoss
}
