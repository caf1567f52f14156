/*
 * Shows achievement and unlock popups one at a time from a queue of indices. displayBackLog holds
 * signed entries: a value of 0 or more is an achievement popup (ShowDisplay), and a negative value
 * is an unlock popup for the achievement at its negated index (ShowDisplayUnlock). Update drives a
 * per-frame sequence. Each popup lives 3 seconds, starts its hide animation in the last second, is
 * destroyed at zero, and only then is the next entry taken. While a LevelTransition exists nothing
 * advances, and the first frame after it either re-shows or ends the current popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementViewer : MonoBehaviour
{
    public GameObject achievementDisplay;
    /// <summary>
    /// Configured list; AchievementTracker builds its runtime array from it and reads unlocks from
    /// it, both by the same index.
    /// </summary>
    public Achievement[] achievements = new Achievement[0];
    /// <summary>
    /// Uses the same sign convention as the backlog entries.
    /// </summary>
    int currIndex;
    GameObject currDisplay;
    Animator displayAnimator;
    /// <summary>
    /// Set to 3 when a popup appears; below 1 the hide flag is set, and at 0 or less the popup
    /// object is destroyed.
    /// </summary>
    private float displayTimer;
    /// <summary>
    /// First in, first out; entries are appended at the end and taken from position 0.
    /// </summary>
    List<int> displayBackLog = new List<int>();
    /// <summary>
    /// Set on every frame where a LevelTransition exists and cleared on every frame where it does
    /// not, so the branches that use it fire only once after a transition.
    /// </summary>
    bool transitioning;

	void Update ()
    {
        // Unity's object-to-bool conversion makes this true when no LevelTransition instance
        // exists.
        if (LevelTransition.instance == false)
        {
            // More than 1 second left after a transition re-shows the same entry. If the popup
            // object is gone a new one is built; if it still exists, the show methods append the
            // entry to the backlog instead.
            if (transitioning && displayTimer > 1)
            {
                if (currIndex>=0)
                {
                    ShowDisplay(currIndex);
                }
                else
                {
                    ShowDisplayUnlock(currIndex);
                }
            }
            else if (transitioning && displayTimer > 0)
            {
                // With at most 1 second left, the timer is zeroed so the popup is destroyed on the
                // next frame.
                displayTimer = 0;
            }
            else if (displayTimer > 0)
            {
                displayTimer -= Time.deltaTime;

                // The animator flag is set on every frame of the last second.
                if (displayTimer < 1)
                {
                    if (displayAnimator)
                    {
                        displayAnimator.SetBool("showAchievement", false);
                    }
                }
            }
            else if (currDisplay)
            {
                // Because these branches are an else-if chain, destruction and taking the next
                // entry happen on separate frames.
                Destroy(currDisplay);
            }
            else if (displayBackLog.Count > 0)
            {
                currIndex = displayBackLog[0];
                displayBackLog.RemoveAt(0);
                if (currIndex >= 0)
                {
                    ShowDisplay(currIndex);
                }
                else
                {
                    // Negating the entry recovers the achievement index. The unlock popup is
                    // skipped when its first unlock id is already unlocked.
                    if (!UnlockTracker.GetUnlocked(achievements[0-currIndex].unlocks[0]))
                    {
                        ShowDisplayUnlock(currIndex);
                    }
                }
            }

            // Reached on every frame without a transition, which is what limits the re-show branch
            // above to one frame.
            transitioning = false;
        }
        else
        {
            transitioning = true;
        }
	}

    /// <summary>
    /// Only queues the index; Update shows it once any current popup has finished.
    /// </summary>
    public void ShowAchievement(int index)
    {
        displayBackLog.Add(index);
    }

    public void ShowDisplay(int index)
    {
        // Names shorter than 2 characters get no popup of their own; only the unlock entry is
        // queued, when the first unlock is still locked. This reads unlocks[0].
        if (achievements[index].name.Length < 2)
        {
            if (!UnlockTracker.GetUnlocked(achievements[index].unlocks[0]))
            {
                displayBackLog.Add(0-index);
            }
            return;
        }
        // Only one popup can exist at a time and none during a transition; otherwise the index
        // goes back to the end of the queue.
        if (currDisplay == null && LevelTransition.instance == false)
        {
            currDisplay = (GameObject)Instantiate(achievementDisplay);
            if (Camera.main)
            {
                currDisplay.transform.parent = Camera.main.transform;
            }
            displayAnimator = currDisplay.GetComponent<Animator>();
            if (displayAnimator)
            {
                displayAnimator.SetBool("showAchievement", true);
            }

            Renderer[] achieveRenders = currDisplay.gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer singleRender in achieveRenders)
            {
                // Renderers go on layer 11 when a VictoryScreen exists in the scene and on layer 0
                // otherwise.
                singleRender.gameObject.layer = FindObjectOfType<VictoryScreen>() ? 11 : 0;
            }

            // Text children are matched by name. The empty-name checks always pass here, because
            // names shorter than 2 characters returned earlier.
            foreach (LocalizedText textRender in currDisplay.GetComponentsInChildren<LocalizedText>())
            {
                if (textRender.name == "AchievementName" && achievements[index].name != string.Empty)
                {
                    textRender.Write(achievements[index].name);
                }
                if (textRender.name == "RecordComplete" && achievements[index].name != string.Empty)
                {
                    textRender.Write("achievement complete");
                }
            }

            // With exactly one unlock, its popup is queued only if that unlock is still locked.
            if (achievements[index].unlocks.Length == 1)
            {
                if (!UnlockTracker.GetUnlocked(achievements[index].unlocks[0]))
                {
                    displayBackLog.Add(0-index);
                }
            }
            else if (achievements[index].unlocks.Length > 1)
            {
                // With more than one unlock, the 17 achievements before this one (index-17 to
                // index-1) are checked, and each whose first unlock is still locked is queued as
                // -(index-i). For example, index 20 checks 3 to 19. The index must be at least 17
                // for these reads to stay in range.
                for (int i = 17; i > 0; i--)
                {
                    if (!UnlockTracker.GetUnlocked(achievements[index-i].unlocks[0]))
                    {
                        displayBackLog.Add(0-index+i);
                    }
                        
                }
            }

            // Starts the 3-second lifetime counted down in Update.
            displayTimer = 3;
        }
        else
        {
            displayBackLog.Add(index);
        }
    }

    /// <summary>
    /// The index is negative; 0 - index gives the achievement whose unlocks are granted and shown.
    /// </summary>
    public void ShowDisplayUnlock(int index)
    {
        if (currDisplay == null && LevelTransition.instance == false)
        {
            // The unlocks are recorded when the popup appears, not when the entry is queued.
            AchievementTracker.CheckUnlocks(achievements[0 - index].unlocks);

            currDisplay = (GameObject)Instantiate(achievementDisplay);
            if (Camera.main != null)
            {
                currDisplay.transform.parent = Camera.main.transform;
            }
            displayAnimator = currDisplay.GetComponent<Animator>();
            if (displayAnimator)
            {
                displayAnimator.SetBool("showAchievement", true);
            }

            Renderer[] achieveRenders = currDisplay.gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer singleRender in achieveRenders)
            {
                singleRender.gameObject.layer = FindObjectOfType<VictoryScreen>() ? 11 : 0;
            }

            // The first unlock id is split on '_'. An id starting with "CHAR" is treated as a
            // costume: a voice line plays when the costume is a character, and the name comes from
            // CostumesManager. Any other prefix shows "art". The id needs at least two parts.
            string[] split = achievements[0 - index].unlocks[0].Split('_');

            // Read from the same GameObject as this viewer.
            CostumesManager costMan = GetComponent<CostumesManager>();

            if (split[0] == "CHAR" && costMan.GetCostume(split[1]).character)
            {
                SoundManager.PlayVoice("Select", false, 0, 2, split[1]);
            }

            foreach (SpriteRenderer spriteRender in currDisplay.GetComponentsInChildren<SpriteRenderer>())
            {
                if (spriteRender.name == "AchievementIcon")
                {
                    Sprite temp;
                    // The icon is loaded from Resources at "Achievements/Icons/Unlock_" plus the
                    // id part; if none is found, the prefab's sprite stays.
                    temp = Resources.Load<Sprite>("Achievements/Icons/Unlock_" + split[1]);
                    if (temp)
                    {
                        spriteRender.sprite = temp;
                    }
                }
            }

            foreach (LocalizedText textRender in currDisplay.GetComponentsInChildren<LocalizedText>())
            {
                if (textRender.name == "AchievementName")
                {
                    if (split[0] == "CHAR")
                    {
                        textRender.Write(costMan.GetCostumeName(split[1]));
                    }
                    else
                    {
                        textRender.Write("art");
                    }
                }
                if (textRender.name == "RecordComplete")
                {
                    textRender.Write("unlocked");
                }
            }

            displayTimer = 3;
        }
        else
        {
            displayBackLog.Add(index);
        }
    }

    /// <summary>
    /// Drops the current popup and every queued entry; the transitioning flag is left as it is.
    /// </summary>
    public void ClearAll()
    {
        if (currDisplay)
            Destroy(currDisplay);
        displayTimer = 0;
        displayBackLog.Clear();
    }

    /// <summary>
    /// Configured definition of one achievement: display name, description, icon, stat goals and
    /// the unlock ids granted.
    /// </summary>
    [System.Serializable]
    public class Achievement
    {
        public string key;
        public string name;
        public string description;
        public bool add;
        public Sprite icon;
        public AchievementTracker.AchievementData.CheckStat[] checkStat = new AchievementTracker.AchievementData.CheckStat[0];
        public string[] unlocks = new string[0];

        /// <summary>
        /// Constructors without an unlocks argument keep the empty default, and those without stats
        /// set an empty stat array.
        /// </summary>
        public Achievement(string newKey, string newName)
        {
            key = newKey;
            name = newName;
            description = string.Empty;
            checkStat = new AchievementTracker.AchievementData.CheckStat[0];
        }

        public Achievement(string newKey, string newName, string newDescription)
        {
            key = newKey;
            name = newName;
            description = newDescription;
            checkStat = new AchievementTracker.AchievementData.CheckStat[0];
        }

        public Achievement(string newKey, string newName, string newDescription, string[] newUnlocks)
        {
            key = newKey;
            name = newName;
            description = newDescription;
            unlocks = newUnlocks;
            checkStat = new AchievementTracker.AchievementData.CheckStat[0];
        }

        public Achievement(string newKey, string newName, string newDescription, AchievementTracker.AchievementData.CheckStat[] newStats)
        {
            key = newKey;
            name = newName;
            description = newDescription;
            checkStat = newStats;
        }

        public Achievement(string newKey, string newName, string newDescription, string[] newUnlocks, AchievementTracker.AchievementData.CheckStat[] newStats)
        {
            key = newKey;
            name = newName;
            description = newDescription;
            unlocks = newUnlocks;
            checkStat = newStats;
        }
    }
}
