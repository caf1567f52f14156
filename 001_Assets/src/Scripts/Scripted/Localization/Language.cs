/// <summary>
/// Languages of the game; the options menu cycles from English to Japanese (last), none means "no change"
/// </summary>
public enum Language
{
	/// <summary>
	/// 0 is the default of an unset field, which here means none.
	/// </summary>
	none = 0,
	English = 1,
	French,
	Italian,
	German,
	Spanish,
	Japanese
}
