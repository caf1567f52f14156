using UnityEngine;
using Xunit;

// The save file kept by SaveManager, and the language switch of LocalizationDictionary.
public class SaveAndLocalizationTests
{
	[Fact]
	public void SavedValuesLoadBackAfterANewStart()
	{
		World.NewStart();
		// Start from an empty save so that keys from other tests cannot show up here.
		SaveManager.ClearData();
		// as the options "save" button (MenuObjectRunbow) and the trackers do, then the flush of ChallengeMenu.SaveProgress
		SaveManager.SaveBool("optionsSaved", true);
		SaveManager.SaveInt("optionsLanguage", (int)Language.French);
		SaveManager.SaveFloat("optionsMusicVol", 0.35f);
		SaveManager.SaveStringArray("Unlocks", new string[] { "MUS_MainLoop", "ART_001 Run GMP Gallery" });
		SaveManager.SaveBoolArray("ChallengeComplete", new bool[] { true, false, true });
		SaveManager.SaveFloatArray("ChallengeRecord", new float[] { -1f, 12f, 599f });
		SaveManager.SaveStatArray(new StatTracker.Stat[] { new StatTracker.Stat("numJump", 42, "Number of Jumps") });
		SaveManager.saveWhenAble = true;
		// This write consumes the saveWhenAble flag.
		SaveManager.SaveData(false);
		Assert.False(SaveManager.saveWhenAble);
		SaveManager.SaveBool("AdventureFirstTime", true);	// kept in memory only: never written

		World.NewStart();	// nothing in memory: the save file is read again
		Assert.True(SaveManager.LoadBool("optionsSaved"));
		Assert.Equal((int)Language.French, SaveManager.LoadInt("optionsLanguage"));
		// Compared exactly: the float must survive the round trip unchanged.
		Assert.Equal(0.35f, SaveManager.LoadFloat("optionsMusicVol"));
		Assert.Equal(new string[] { "MUS_MainLoop", "ART_001 Run GMP Gallery" }, SaveManager.LoadStringArray("Unlocks"));
		Assert.Equal(new bool[] { true, false, true }, SaveManager.LoadBoolArray("ChallengeComplete"));
		Assert.Equal(new float[] { -1f, 12f, 599f }, SaveManager.LoadFloatArray("ChallengeRecord"));
		StatTracker.Stat[] stats = SaveManager.LoadStatArray();
		Assert.Single(stats);
		Assert.Equal("numJump", stats[0].key);
		Assert.Equal(42, stats[0].value);
		// toString is the stat's label and is stored alongside its key and value.
		Assert.Equal("Number of Jumps", stats[0].toString);
		// keys never saved load as false, 0 and empty arrays
		Assert.False(SaveManager.LoadBool("AdventureFirstTime"));
		Assert.Equal(0, SaveManager.LoadInt("ChallengeMedals"));
		Assert.Empty(SaveManager.LoadBoolArray("Achievements"));
		// Left empty for the tests that follow.
		SaveManager.ClearData();
	}

	[Fact]
	public void LanguageSwitchRewritesALiveText()
	{
		World.NewStart();
		// The dictionaries must be filled before any text is looked up.
		LocalizationDictionary.PrepareDictionaries();
		// two option values shown by SettingsVisibility, as on the settings screen
		MenuObjectSettings.difficulty = LevelDifficulty.easy;
		TextMesh difficulty = Option(Settings.difficulty);
		TextMesh language = Option(Settings.language);
		GameObject error = new GameObject("ErrorText");
		TextMesh errorMesh = error.AddComponent<TextMesh>();
		error.AddComponent<LocalizedText>().Write("connected without playing for too long");
		// One frame for SettingsVisibility to fill in the option values.
		Engine.Step();
		Assert.Equal("easy", difficulty.text);
		Assert.Equal("english", language.text);

		LocalizationDictionary.ChangeLanguage(Language.French);
		Assert.Equal("facile", difficulty.text);	// rewritten at once
		Assert.Equal("connected without playing for too long", errorMesh.text);	// no French entry: English
		// The language value is redrawn only on the next frame, unlike the difficulty text.
		Engine.Step();
		Assert.Equal("français", language.text);	// the option's value changed too

		LocalizationDictionary.ChangeLanguage(Language.none);	// none means English
		Assert.Equal(Language.English, LocalizationDictionary.language);
		Assert.Equal("easy", difficulty.text);
	}

	/// <summary>
	/// An option value as on the settings screen: the text, its LocalizedText, and the
	/// SettingsVisibility that fills it from the setting.
	/// </summary>
	static TextMesh Option(Settings setting)
	{
		GameObject option = new GameObject(setting + "Value");
		TextMesh mesh = option.AddComponent<TextMesh>();
		option.AddComponent<LocalizedText>();
		option.AddComponent<SettingsVisibility>().getInfoFrom = setting;
		return mesh;
	}
}
