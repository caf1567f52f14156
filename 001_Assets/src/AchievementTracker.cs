/*
 * Tracks which achievements are complete at runtime and keeps that state lined up, by index, with
 * the AchievementViewer list on the GameManager object. Init builds the runtime array once from
 * the viewer's definitions and the saved "Achievements" bool array, then silently marks any stat
 * goals that are already met. GetWatchers finds the achievements that read a given stat key, and
 * CheckAchievement tests them. A completion from CheckAchievement or CompleteAchievement queues a
 * popup on the viewer and calls StatTracker.SaveStats. SaveAchievements writes the flags back in
 * the same index order, so the viewer list and the saved array must keep one order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public static class AchievementTracker
{
    /// <summary>
    /// Position i matches viewer.achievements[i] and slot i of the saved bool array; the array
    /// stays empty until Init succeeds, so lookups before that return false.
    /// </summary>
    public static AchievementData[] achievements = new AchievementData[0];

    /// <summary>
    /// Null until Init runs; CompleteAchievement and CheckAllUnlocks dereference it.
    /// </summary>
    private static AchievementViewer viewer;
    /// <summary>
    /// Makes Init run only once until ResetAchievements clears it.
    /// </summary>
    private static bool initialized = false;

	public static void Init()
	{
        if (!initialized)
        {
            initialized = true;
            // If the GameManager has no AchievementViewer, initialized is still set to true and
            // the array stays empty, so Init does nothing again until ResetAchievements.
            viewer = GameManager.instance.GetComponent<AchievementViewer>();
            if (viewer != null)
            {
                // VerifyAchievements accepts this array only when its length equals the viewer's
                // list length.
                bool[] tempData = SaveManager.LoadBoolArray("Achievements");
                if (VerifyAchievements(tempData))
                {
                    string toPrint = string.Empty;
                    achievements = new AchievementData[viewer.achievements.Length];
                    for (int i = 0; i < viewer.achievements.Length; i++)
                    {
                        // Goals, keys and the add flag come from the viewer definition; only the
                        // completion flag comes from the save, matched by position.
                        achievements[i] = new AchievementData(viewer.achievements[i].key, viewer.achievements[i].checkStat, tempData[i], viewer.achievements[i].add);
                        toPrint += viewer.achievements[i].key + ": " + tempData[i] + ", ";
                    }
                    // Runs with allCheck true, so goals already met are flagged without a popup or
                    // a save.
                    CheckAllAchievements();
                }
                else
                {
                    //create base save, fill with False to match list length
                    achievements = new AchievementData[viewer.achievements.Length];
                    for (int i = 0; i < viewer.achievements.Length; i++)
                    {
                        achievements[i] = new AchievementData(viewer.achievements[i].key, viewer.achievements[i].checkStat, false, viewer.achievements[i].add);
                    }

                    // Copies the saved flags that overlap by position. For example, 10 saved flags
                    // against 12 definitions fill the first 10 and leave the last 2 false; 14
                    // saved flags against 12 drop the extra 2.
                    if (tempData.Length != 0)
                    {
                        for (int i = 0; i < Mathf.Min(achievements.Length, tempData.Length); i++)
                        {
                            achievements[i].isComplete = tempData[i];
                        }
                    }
                    CheckAllAchievements();
                }
            }
        }
	}

    /// <summary>
    /// Searches linearly and returns the first match on the key; an unknown key returns false.
    /// </summary>
    public static bool GetAchievement(string tarKey)
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].key == tarKey)
            {
                return achievements[i].isComplete;
            }
        }
        return false;
    }

    /// <summary>
    /// An index at or past the end of the array returns false.
    /// </summary>
    public static bool GetAchievement(int index)
    {
        if (index < achievements.Length)
        {
            return achievements[index].isComplete;
        }
        return false;
    }

    /// <summary>
    /// Hands the first index whose key matches to the index overload; returns false if no key
    /// matches.
    /// </summary>
    public static bool CompleteAchievement(string tarKey)
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].key == tarKey)
            {
                return CompleteAchievement(i);
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the index is in range and the achievement was not already complete.
    /// In that case it sets the flag, queues the popup on the viewer and saves stats. An
    /// out-of-range index passes the outer test and then fails the inner one.
    /// </summary>
    public static bool CompleteAchievement(int index)
    {
        if (index >= achievements.Length || achievements[index].isComplete == false)
        {
            if (index < achievements.Length)
            {
                achievements[index].isComplete = true;
                viewer.ShowAchievement(index);
                StatTracker.SaveStats();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public static void PrintAchievements()
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            Debug.Log(achievements[i].key + ": " + achievements[i].isComplete);
        }
    }

    /// <summary>
    /// Writes the flags in index order under the same key that Init reads back by position.
    /// </summary>
    public static void SaveAchievements()
    {
        bool[] tempArray = new bool[achievements.Length];
        for (int i = 0; i < achievements.Length; i++)
        {
            tempArray[i] = achievements[i].isComplete;
        }

        SaveManager.SaveBoolArray("Achievements", tempArray);
    }

    /// <summary>
    /// An achievement that lists the same stat key twice appears twice in the result; returns an
    /// empty array when nothing matches.
    /// </summary>
    public static int[] GetWatchers(string tarKey)
    {
        List<int> indexWatch = new List<int>();
        for (int i = 0; i < achievements.Length; i++)
        {
            for (int j = 0; j < achievements[i].checkStat.Length; j++)
            {
                if (achievements[i].checkStat[j].key == tarKey)
                {
                    indexWatch.Add(i);
                }
            }
        }

        if (indexWatch.Count > 0)
        {
            return indexWatch.ToArray();
            
        }
        else
        {
            return new int[0];
        }
    }

    /// <summary>
    /// With add set, the current values of all listed stats are summed and compared with the
    /// tarValue of the last entry; for example, A=3 and B=4 against a final target of 6 gives 7
    /// &gt;= 6, which completes. Otherwise every stat must reach its own target. A met goal either
    /// goes through CompleteAchievement (popup and save) or, when allCheck is true, only sets the
    /// flag. An unmet goal never clears an existing flag, and achievements with no stats are never
    /// completed here.
    /// </summary>
    public static void CheckAchievement(int index, bool allCheck = false)
    {
        if (achievements[index].checkStat.Length > 0)
        {
            bool checkComplete = true;
            if (achievements[index].add)
            {
                int currStat = 0;
                int targetStat = 0;
                for (int i = 0; i < achievements[index].checkStat.Length; i++)
                {
                    currStat += StatTracker.GetStat(achievements[index].checkStat[i].key);
                    targetStat = achievements[index].checkStat[i].tarValue;
                }
                checkComplete = (currStat >= targetStat);
            }
            else
            {
                for (int i = 0; i < achievements[index].checkStat.Length; i++)
                {
                    checkComplete = checkComplete && (StatTracker.GetStat(achievements[index].checkStat[i].key) >= achievements[index].checkStat[i].tarValue);
                }
            }

            if (checkComplete && !allCheck)
            {
                CompleteAchievement(index);
            }
            else if (checkComplete && allCheck)
            {
                achievements[index].isComplete = true;
            }
        }
    }

    /// <summary>
    /// Nothing is saved here; the next Init rebuilds the array from the viewer and the save, and
    /// the cached viewer reference is kept.
    /// </summary>
    public static void ResetAchievements()
    {
        initialized = false;
        achievements = new AchievementData[0];
        PrintAchievements();
    }

    /// <summary>
    /// Only incomplete achievements that have stat goals are checked, all of them silently.
    /// </summary>
    static void CheckAllAchievements()
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            if (!achievements[i].isComplete && achievements[i].checkStat.Length > 0)
            {
                CheckAchievement(i, true);
            }
        }
    }

    /// <summary>
    /// Re-applies the unlock ids of each completed achievement by reading the viewer entry at the
    /// same index.
    /// </summary>
    public static void CheckAllUnlocks()
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].isComplete && viewer.achievements[i].unlocks.Length > 0)
            {
                CheckUnlocks(viewer.achievements[i].unlocks);
            }
        }
    }

    /// <summary>
    /// Each id is passed to UnlockTracker.SetUnlocked in order.
    /// </summary>
    public static void CheckUnlocks(string[] newUnlocks)
    {
        for (int i = 0; i < newUnlocks.Length; i++)
        {
            UnlockTracker.SetUnlocked(newUnlocks[i]);
        }
    }

    /// <summary>
    /// Only the lengths are compared, so a reordered viewer list with the same count still passes
    /// and flags map by position.
    /// </summary>
    private static bool VerifyAchievements(bool[] tempData)
    {
        if (viewer.achievements.Length == tempData.Length)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runtime record for one achievement: its key, completion flag, stat goals and whether those
    /// goals are summed.
    /// </summary>
    [Serializable]
    public class AchievementData
    {
        public string key;
        public bool isComplete;
        public bool add;
        /// <summary>
        /// The empty default lets the checks loop over checkStat without entries; the second
        /// constructor replaces it with the array it is given.
        /// </summary>
        public CheckStat[] checkStat = new CheckStat[0];

        /// <summary>
        /// An achievement built with this constructor has no stat goals, so it completes only
        /// through CompleteAchievement.
        /// </summary>
        public AchievementData(string newKey, bool newComplete = false, bool newAdd = false)
        {
            key = newKey;
            isComplete = newComplete;
            checkStat = new CheckStat[0];
            add = newAdd;
        }

        public AchievementData(string newKey, CheckStat[] newCheckStat, bool newComplete = false, bool newAdd = false)
        {
            key = newKey;
            isComplete = newComplete;
            checkStat = newCheckStat;
            add = newAdd;
        }

        [Serializable]
        public class CheckStat
        {
            public string key;
            public int tarValue;

            /// <summary>
            /// With one argument the goal is met once the stat reaches at least 1.
            /// </summary>
            public CheckStat(string newKey)
            {
                key = newKey;
                tarValue = 1;
            }

            public CheckStat(string newKey, int newTar)
            {
                key = newKey;
                tarValue = newTar;
            }
        }
    }
}
