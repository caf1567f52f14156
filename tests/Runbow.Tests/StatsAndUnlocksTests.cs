using System;
using UnityEngine;
using Xunit;

// Stats, achievements and unlocks: StatTracker.Init at boot (GameManager.Awake), stats raised by play, the achievement
// toast and its unlock, the save at each transition, and the DLC check through the add-on-content stand-in.
public class StatsAndUnlocksTests
{
	/// <summary>The boot scene's AchievementViewer list as the inspector would hold it, and the costume its unlock names.
	/// The unlocking one is not first: the viewer queues an unlock toast as -index, and -0 is the achievement again.</summary>
	static void Achievements(GameObject managers)
	{
		managers.GetComponent<AchievementViewer>().achievements = new[] {
			new AchievementViewer.Achievement("gang", "the whole gang", "everyone in a different costume"),
			new AchievementViewer.Achievement("trekker", "trekker", "complete 2 levels", new[] { "CHAR_TIKI" },
				new[] { new AchievementTracker.AchievementData.CheckStat("numCompleteAll", 2) })
		};
		CostumesManager costumes = managers.GetComponent<CostumesManager>();
		// A clone, so the costume does not share Boot.colours' array.
		Costume tiki = new Costume { name = "tiki", code = "TIKI", character = true, palette = (Color[])global::Boot.colours.Clone() };
		// Appended last, so the existing costume indexes stay as they are.
		Array.Resize(ref costumes.costumes, costumes.costumes.Length + 1);
		costumes.costumes[costumes.costumes.Length - 1] = tiki;
	}

	/// <summary>
	/// A full transition back to the menu counts one completed level and saves.
	/// </summary>
	static void TransitionToMenu()
	{
		GameManager.instance.BackToMenu();
		GameManager.instance.CreateTransition();
		World.FinishTransition();
	}

	static string ToastText(string line)
	{
		GameObject text = GameObject.Find(line);	// a line of the shown toast
		// Null while that line is not shown, so StepUntil can poll it.
		return text ? text.GetComponent<TextMesh>().text : null;
	}

	[Fact]
	public void LevelsCompletedUnlockACharacterThatTheNextBootReadsBack()
	{
		World.ToMainMenu(managers: Achievements);	// the logo's transition: 1 level completed
		Assert.Equal(1, StatTracker.GetStat("numCompleteAll"));
		Assert.False(AchievementTracker.GetAchievement("trekker"));
		Assert.True(GameManager.instance.GetComponent<CostumesManager>().GetCostume("TIKI").locked);

		TransitionToMenu();	// 2 levels: the condition is met
		Assert.True(AchievementTracker.GetAchievement("trekker"));
		Assert.True(Engine.StepUntil(() => ToastText("AchievementName") == "trekker", 60));
		Assert.Equal("achievement complete", ToastText("RecordComplete"));
		// The unlock follows the achievement toast; it does not arrive with it.
		Assert.False(UnlockTracker.GetUnlocked("CHAR_TIKI"));
		Assert.True(Engine.StepUntil(() => ToastText("RecordComplete") == "unlocked", 60 * 5));
		Assert.Equal("tiki", ToastText("AchievementName"));
		Assert.True(UnlockTracker.GetUnlocked("CHAR_TIKI"));

		TransitionToMenu();	// saves at the transition
		World.NewStart();
		// The entries follow the viewer's list order: gang, then trekker.
		Assert.Equal(new[] { false, true }, SaveManager.LoadBoolArray("Achievements"));
		string[] unlocks = SaveManager.LoadStringArray("Unlocks");
		Assert.Contains("CHAR_TIKI", unlocks);
		// The checksum is the number of unlocks.
		Assert.Equal(unlocks.Length, SaveManager.LoadInt("UnlockChecksum"));

		World.Boot(keepSave: true, managers: Achievements);
		// 3, because this boot's logo transition counts one more level.
		Assert.Equal(3, StatTracker.GetStat("numCompleteAll"));
		Assert.True(AchievementTracker.GetAchievement("trekker"));
		Assert.True(UnlockTracker.GetUnlocked("CHAR_TIKI"));
		Assert.False(GameManager.instance.GetComponent<CostumesManager>().GetCostume("TIKI").locked);
		Engine.StepSeconds(5);
		// An achievement already held at load shows no toast again.
		Assert.Null(GameObject.Find("AchievementDisplay(Clone)"));

		StatTracker.ResetStats();	// with the saved stats still there
		Assert.Equal(0, StatTracker.GetStat("numCompleteAll"));
		Assert.False(AchievementTracker.GetAchievement("trekker"));
		Assert.False(UnlockTracker.GetUnlocked("CHAR_TIKI"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DlcStaysLockedWithoutAPurchaseAndItsPackUnlocksWithOne()
	{
		World.Boot();
		CostumesManager costumes = GameManager.instance.GetComponent<CostumesManager>();
		// With no purchase, no DLC is owned.
		Assert.Empty(UnlockTracker.dlcs);
		Assert.True(costumes.GetCostume("LILC").locked);
		Assert.True(costumes.GetCostume("SPCE").locked);
		Assert.False(UnlockTracker.GetUnlocked("MUS_SpaceBoss"));

		WiiUAocPlugin.RecordPurchaseForTest(21);	// the space adventure bought in the eShop, then the game started again
		World.Boot(keepSave: true);
		costumes = GameManager.instance.GetComponent<CostumesManager>();
		Assert.Equal(new[] { DownloadableContent.spaceAdventure }, UnlockTracker.dlcs);
		Assert.False(costumes.GetCostume("SPCE").locked);
		Assert.True(UnlockTracker.GetUnlocked("MUS_SpaceBoss"));
		// Only the space pack was bought, so LILC stays locked.
		Assert.True(costumes.GetCostume("LILC").locked);
		Assert.Empty(Engine.Errors);
	}
}
