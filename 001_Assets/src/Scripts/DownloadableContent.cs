/// <summary>
/// An add-on content pack; NONE and DLC_NONE (0) mean no pack is needed
/// </summary>
public enum DownloadableContent
{
	NONE = 0,
	DLC_NONE = 0,
	lilac,
	winterPack,
	professionalPack,
	animePack,
	steampunkPack,
	spaceAdventure
}
