using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Keeps track of all relevant game stats
/// </summary>
[System.Serializable] public static class StatTracker
{
    [System.Serializable] public class Stat
    {
        /// <summary>
        /// Key used for lookup and for matching saved entries; toString is the display label and
        /// defaults to the key.
        /// </summary>
        public string key;
        public int value;
        public string toString;

        public Stat(string newKey)
        {
            key = newKey;
            value = 0;
            toString = newKey;
        }

        public Stat(string newKey, int newValue)
        {
            key = newKey;
            value = newValue;
            toString = newKey;
        }

        public Stat(string newKey, int newValue, string newToString)
        {
            key = newKey;
            value = newValue;
            toString = newToString;
        }

        public Stat(string newKey, string newToString)
        {
            key = newKey;
            value = 0;
            toString = newToString;
        }

        public Stat(Stat otherStat)
        {
            key = otherStat.key;
            value = otherStat.value;
            toString = otherStat.toString;
        }
    }
    /// <summary>
    /// Starts empty so that lookups made before Init match nothing: GetStat returns 0 and ModStat
    /// and SetStat return false.
    /// </summary>
    private static Stat[] stats = new Stat[0];
    private static bool initialized = false;
    private static int[][] watchList;
	

    /// <summary>
    /// Initializes the Stat Tracker
    /// </summary>
    public static void Init()
    {
        // Makes Init run once; ResetStats clears the flag to force a rebuild.
        if (!initialized)
        {
            initialized = true;
            Stat[] tempStats = SaveManager.LoadStatArray();
            bool recovery = false;
            // Any saved array whose length differs from 48, the size of the default list below, is
            // treated as outdated or damaged, so the defaults are rebuilt and old values carried
            // over where they still line up.
            if (tempStats.Length != 48)
            {
                stats = new Stat[]{
                    new Stat("numJump", "Number of Jumps"),
                    new Stat("numPunch", "Number of Punches"),
                    new Stat("numPunchLanded", "Number of Punches Landed"),
                    new Stat("numPunchLandedTaunt", "Number Of Punches On Taunting Players"),
                    new Stat("numStunned", "Number of Times Stunned"),
                    new Stat("numStunnedTaunt", "Number of Times Stunned While Taunting"),
                    new Stat("numButtpoundsDone", "Number of Buttpounds"),
                    new Stat("numButtpounds", "Number of Buttpounds Landed"),
                    new Stat("numUppercuts", "Number of Uppercuts Landed"),
                    new Stat("numCharges", "Number of Charges Landed"),
                    new Stat("numKills", "Number of Enemies Killed"),
                    new Stat("numBreakables", "Number of Breakable Scenery Pieces Broken"),
                    new Stat("numTaunt", "Number of Taunts"),
                    new Stat("numTauntPlatform", "Number of Taunts From Colored Platforms"),
                    new Stat("runDist", "Total Distance Ran"),
                    new Stat("jumpDist", "Total Distance Jumped"),
                    new Stat("flyingTime", "Total Flying Time"),
                    new Stat("numDeath", "Number of Deaths"),
                    new Stat("numDeathLava", "Number of Deaths In Lava"),
                    new Stat("numDeathFall", "Number of Deaths By Falling"),
                    new Stat("numDeathBowhemoth", "Number of Deaths By Bowhemoth"),
                    new Stat("numGames", "Number of Multiplayer Games Completed"),
                    new Stat("numComplete", "Number of Multiplayer Levels Completed"),
                    new Stat("numCompleteAll", "Number of Levels Completed"),
                    new Stat("numPowerup", "Number of Powerups Collected"),
                    new Stat("numSuperPunch", "Number of Super Punches Landed"),
                    new Stat("numLightning", "Number of Lightnings You Got"),
                    new Stat("numSwapper", "Number of Swappers You Got"),
                    new Stat("numMimicry", "Number of Mimicries You Got"),
                    new Stat("numMedals", "Number of Medals Obtained in Adventure"),
                    new Stat("numCoopAdventure", "Number of Adventures Completed in Coop"),
                    new Stat("numForest1Medal", "Number of Forest Adventures Completed with 1 or more medals"),
                    new Stat("numForest3Medals", "Number of Forest Adventures Completed with 3 medals"),
                    new Stat("numIsland1Medal", "Number of Island Adventures Completed with 1 or more medals"),
                    new Stat("numIsland3Medals", "Number of Island Adventures Completed with 3 medals"),
                    new Stat("numPrison1Medal", "Number of Prison Adventures Completed with 1 or more medals"),
                    new Stat("numPrison3Medals", "Number of Prison Adventures Completed with 3 medals"),
                    new Stat("numNightmare1Medal", "Number of Nightmare Adventures Completed with 1 or more medals"),
                    new Stat("numNightmare3Medals", "Number of Nightmare Adventures Completed with 3 medals"),
                    new Stat("saturaBeaten", "Satura Is Beaten"),
                    new Stat("numGalleryUnlocks", "Number of Gallery Art Unlocked"),
                    new Stat("numGuestUnlocks", "Number of Guest Characters Unlocked"),
                    new Stat("numSpace1Medal", "Number of Space Adventures Completed with 1 or more medals"),
                    new Stat("numSpace3Medals", "Number of Space Adventures Completed with 3 medals"),
                    new Stat("numPortal", "Number of portal warps"),
                    new Stat("yellowTime", "Total time in Yellow Zones"),
                    new Stat("purpleTime", "Total time in Purple Zones"),
                    new Stat("numSpaceMedals", "Number of Medals Obtained in Space Adventure")
                };
                // Values are recovered by position, and only when the key at the same index
                // matches. A stat inserted mid-list shifts every later key, and those later stats
                // start at zero. Min keeps the loop inside both arrays whether the saved array is
                // shorter or longer.
                for (int i = 0; i < Mathf.Min(stats.Length, tempStats.Length); i++)
                {
                    if (tempStats[i].key == stats[i].key)
                    {
                        stats[i].value = tempStats[i].value;
                        Debug.Log("Recovered " + stats[i].key + ": " + stats[i].value);
                    }
                }
                recovery = true;
            }
            else
            {
                // Each loaded Stat is copied, so stats holds its own objects rather than the ones
                // SaveManager returned.
                stats = new Stat[tempStats.Length];
                for (int i = 0; i < stats.Length; i++)
                {
                    stats[i] = new Stat(tempStats[i]);
                }
				// Logs every stat on each normal load, but not after a recovery.
				PrintStats();
            }
            // InitWatchList sizes the watch list from stats and asks AchievementTracker for
            // watchers, so it runs after stats is filled and after AchievementTracker.Init.
            AchievementTracker.Init();
            InitWatchList();
            UnlockTracker.Init();
            if(recovery)
			{
				// The rebuilt array is saved with priority after the trackers below are
				// initialized, so the recovered layout replaces the mismatched one on disk.
				SaveStats(true);
			}
        }
    }

    /// <summary>
    /// Gets a stat based on the target key
    /// </summary>
    /// <param name="tarKey">The key of the stat</param>
    /// <returns>The stat value</returns>
    public static int GetStat(string tarKey)
    {
        // Linear search; with duplicate keys the first match wins.
        for (int i = 0; i < stats.Length; i++)
        {
            if (stats[i].key == tarKey)
            {
                return stats[i].value;
            }
        }
        // An unknown key gives 0, which is indistinguishable from a stat whose value is zero.
        return 0;
    }

    /// <summary>
    /// Modifies a stat based on a target key and a modification value
    /// </summary>
    /// <param name="tarKey">The key of the stat</param>
    /// <param name="modValue">The amount to add or subtract to the stat</param>
    /// <returns>True if modification was successful, false if it failed</returns>
    public static bool ModStat(string tarKey, int modValue)
    {
        for (int i = 0; i < stats.Length; i++)
        {
            if (stats[i].key == tarKey)
            {
                // No bounds are applied. Negative values are allowed, and in an unchecked context
                // the int wraps past int.MaxValue.
                stats[i].value += modValue;
                // Watching achievements are rechecked on every change, even when modValue is 0.
                CheckAchievements(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets a stat based on a target key and a value to set it to
    /// </summary>
    /// <param name="tarKey">The key of the stat</param>
    /// <param name="modValue">The amount to set the stat to</param>
    /// <returns>True if setting was successful, false if it failed</returns>
	public static bool SetStat(string tarKey, int modValue)
    {
        for (int i = 0; i < stats.Length; i++)
        {
            if (stats[i].key == tarKey)
            {
                stats[i].value = modValue;
                CheckAchievements(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Saves the current stat array to the file
    /// </summary>
    /// <param name="priority">If true, will save it as a priority over all other save priorities</param>
    public static void SaveStats(bool priority = false)
    {
        SaveManager.SaveStatArray(stats);
        AchievementTracker.SaveAchievements();
        UnlockTracker.SaveUnlocks();
        // Only flags SaveManager to write later; nothing is written to the file here.
        SaveManager.saveWhenAble = true;
        if(priority)
        {
            SaveManager.prioritySave = true;
        }
    }

    /// <summary>
    /// Debug print for stats
    /// </summary>
    public static void PrintStats()
    {
        Debug.Log("STATISTICS: " + stats.Length);
        for(int i = 0; i < stats.Length; i++)
		{
            Debug.Log(stats[i].toString + ": " + stats[i].value);
		}
    }

    /// <summary>
    /// Zeros out the whole stat tracker
    /// </summary>
    public static void ResetStats()
    {
        // Emptying stats makes the save below write a zero-length array. When Init reloads it, the
        // length check fails, so every stat comes back from the defaults at zero and is saved with
        // priority.
        stats = new Stat[0];
		AchievementTracker.ResetAchievements();
		UnlockTracker.ResetUnlocks();
        SaveStats();
        // Init returns early while this flag is set, so it must be cleared before the reload.
        initialized = false;
        Init();
    }

    /// <summary>
    /// For all stats, gets the achievements they are watched by and stores that
    /// </summary>
    private static void InitWatchList()
    {
        watchList = new int[stats.Length][];
        for (int i = 0; i < stats.Length; i++)
        {
            watchList[i] = AchievementTracker.GetWatchers(stats[i].key);
        }
    }

    /// <summary>
    /// If stat has anyone watching it, checks to see if its achievements are complete
    /// </summary>
    /// <param name="statIndex">The stat index to check</param>
    private static void CheckAchievements(int statIndex)
    {
        // Index guard for a stat beyond the watch list; stats with no watchers skip the loop.
        if (watchList.Length > statIndex && watchList[statIndex].Length > 0)
        {
            for (int i = 0; i < watchList[statIndex].Length; i++)
            {
                AchievementTracker.CheckAchievement(watchList[statIndex][i], false);
            }
        }
    }
}
