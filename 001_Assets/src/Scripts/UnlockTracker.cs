/*
 * Holds the list of unlock keys, saved through SaveManager, and grants content from purchased
 * add-on packs. Init runs once until ResetUnlocks clears it. It loads the saved list, asks the
 * platform's add-on plugin which packs are owned, adds the always-available keys, and lets each
 * pack method add its keys when dlcs holds that pack. Every key goes through SetUnlocked, which
 * skips duplicates and bumps gallery or guest stats only for new entries. SaveUnlocks writes the
 * list and its count back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps track of which items the player has unlocked by playing specific game modes
/// </summary>
public static class UnlockTracker
{

    /// <summary>
    /// Guards Init so the saved list is loaded and the packs are checked only once until
    /// ResetUnlocks sets this back to false.
    /// </summary>
    private static bool initialized = false;
    /// <summary>
    /// Unlock keys are plain strings whose prefix (CHAR_, MUS_, ART_, VID_, ANIM_) decides which
    /// stat SetUnlocked bumps.
    /// </summary>
    public static List<string> unlocks = new List<string>();
    public static bool verifyChallenges = false;
    /// <summary>
    /// Rebuilt from scratch by CheckDLC; the pack unlock methods read it, so it must be filled
    /// before they run.
    /// </summary>
    public static List<DownloadableContent> dlcs = new List<DownloadableContent>();

    /// <summary>
    /// Intializes the Unlock Tracker
    /// </summary>
    public static void Init()
    {
        if (!initialized)
        {
            initialized = true;
            int checksum = SaveManager.LoadInt("UnlockChecksum");
            // Replaces the in-memory list with the saved one, so keys added before Init are
            // dropped unless they were saved.
            unlocks = new List<string>(SaveManager.LoadStringArray("Unlocks"));
            // Must come before the pack methods below, since each of them only checks whether its
            // pack is in dlcs.
            CheckDLC();
            // The initial keys are added to whatever was loaded; keys already present are skipped
            // by SetUnlocked, so repeated runs add no duplicates.
            UnlockInitial();
            UnlockLilac();
            UnlockWinterPack();
            UnlockProfessionalPack();
            UnlockAnimePack();
            UnlockSteampunkPack();
            UnlockSpaceAdventure();
            verifyChallenges = true;
            // Runs only after every unlock source has been applied, so the achievement check sees
            // the full list.
            AchievementTracker.CheckAllUnlocks();
        }
    }

    /// <summary>
    /// Saves the current unlocks
    /// </summary>
    public static void SaveUnlocks()
    {
        SaveManager.SaveStringArray("Unlocks", unlocks.ToArray());
        // The stored count always equals the number of saved keys, e.g. 24 keys save 24.
        SaveManager.SaveInt("UnlockChecksum", unlocks.Count);
        // Asks SaveManager to write at its next chance rather than writing here.
        SaveManager.saveWhenAble = true;
    }

    /// <summary>
    /// Gets the locked status of an unlock
    /// </summary>
    /// <param name="tarUnlock">The unlock to get the status on</param>
    /// <returns>False if not unlocked, true if unlocked</returns>
    public static bool GetUnlocked(string tarUnlock)
    {
        // Exact, case-sensitive match on the whole key.
        return unlocks.Contains(tarUnlock);
    }

    /// <summary>
    /// Sets an unlock to be unlocked
    /// </summary>
    /// <param name="tarUnlock">The unlock to set</param>
    /// <returns>True if unlock was successful, false if it already existed and could not be made</returns>
    public static bool SetUnlocked(string tarUnlock)
    {
        // Keys already present return false with no stat change, so granting the same pack again
        // does not inflate the counters.
        if(!unlocks.Contains(tarUnlock))
        {
            unlocks.Add(tarUnlock);
            // Substring test: "ART_001 Run GMP Gallery" counts as a gallery unlock, while
            // "CHAR_SNOW" bumps neither stat.
            if(tarUnlock.Contains("ART_") || tarUnlock.Contains("VID_") || tarUnlock.Contains("ANIM_"))
            {
                StatTracker.ModStat("numGalleryUnlocks", 1);
            }
			else if(tarUnlock.Contains("CHAR_") && tarUnlock.Contains("_GUEST"))
			{
				// Needs both parts, e.g. "CHAR_LILC_GUEST" counts but "CHAR_STMP" does not; since
				// this is an else branch, a key that also matches the gallery test counts only
				// there.
				StatTracker.ModStat("numGuestUnlocks", 1);
			}
            return true;
        }
        return false;
    }

    /// <summary>
    /// Debug print statement
    /// </summary>
    public static void PrintUnlocks()
    {
        Debug.Log("Unlocks: " + string.Join(", ", unlocks.ToArray()));
    }

    /// <summary>
    /// Basic unlocks that the player gets from the get-go
    /// </summary>
    public static void UnlockInitial()
    {
        //Characters
        SetUnlocked("CHAR_DEFAULT");
        SetUnlocked("CHAR_CURRENT");
        SetUnlocked("CHAR_GTLM");
        SetUnlocked("CHAR_TOKU");
        SetUnlocked("CHAR_MUMY");
        SetUnlocked("CHAR_NINJ");
        //Music
        SetUnlocked("MUS_MainMenuLoop");
        SetUnlocked("MUS_MainLoop");
        SetUnlocked("MUS_MainChill");
        SetUnlocked("MUS_ForestGroove");
        SetUnlocked("MUS_ForestParty");
        SetUnlocked("MUS_ForestChill");
        SetUnlocked("MUS_IslandGroove");
        SetUnlocked("MUS_IslandParty");
        SetUnlocked("MUS_IslandChill");
        SetUnlocked("MUS_PrisonGroove");
        SetUnlocked("MUS_PrisonParty");
        SetUnlocked("MUS_PrisonChill");
        SetUnlocked("MUS_NightmareGroove");
        SetUnlocked("MUS_NightmareParty");
        SetUnlocked("MUS_NightmareChill");
        SetUnlocked("MUS_SaturaTheme");
        SetUnlocked("MUS_TheBowhemoth");
        // A single save after all initial keys keeps the stored count equal to the list length.
        SaveUnlocks();
    }

    /// <summary>
    /// Debug unlock for making sure nothing is missing
    /// </summary>
    public static void UnlockAll()
    {
        //Characters
		dlcs.Add(DownloadableContent.spaceAdventure);
        // Adding the space pack to dlcs before the keys means a later UnlockSpaceAdventure call
        // also sees it as owned.
        SetUnlocked("CHAR_DEFAULT");
        SetUnlocked("CHAR_CURRENT");
        SetUnlocked("CHAR_GTLM");
        SetUnlocked("CHAR_TOKU");
        SetUnlocked("CHAR_MUMY");
        SetUnlocked("CHAR_NINJ");
        SetUnlocked("CHAR_TIKI");
        SetUnlocked("CHAR_ZOMB");
        SetUnlocked("CHAR_PIRT");
        SetUnlocked("CHAR_LMBR");
        SetUnlocked("CHAR_SKEL");
        SetUnlocked("CHAR_SFRI");
        SetUnlocked("CHAR_COPS");
        SetUnlocked("CHAR_ROBR");
        SetUnlocked("CHAR_JUAN_GUEST");
        SetUnlocked("CHAR_SHVL_GUEST");
        SetUnlocked("CHAR_CMDV_GUEST");
        SetUnlocked("CHAR_RUST_GUEST");
        SetUnlocked("CHAR_SKIT_GUEST");
        SetUnlocked("CHAR_SPBL_GUEST");
        SetUnlocked("CHAR_TOST_GUEST");
        SetUnlocked("CHAR_CMDG_GUEST");
        SetUnlocked("CHAR_CHAR_GUEST");
        SetUnlocked("CHAR_TESL_GUEST");
        SetUnlocked("CHAR_ARID_GUEST");
        SetUnlocked("CHAR_XEOD_GUEST");
        SetUnlocked("CHAR_CLON_GUEST");
        SetUnlocked("CHAR_HPLD_GUEST");
        SetUnlocked("CHAR_MTMD_GUEST");
        SetUnlocked("CHAR_GNVT_GUEST");
        SetUnlocked("CHAR_UNTY_GUEST");
        SetUnlocked("CHAR_STUR");
        SetUnlocked("CHAR_BHMT");
        SetUnlocked("CHAR_RNBW");
        SetUnlocked("CHAR_LILC_GUEST");
        SetUnlocked("MUS_WinterLoop");
        SetUnlocked("CHAR_SNOW");
        SetUnlocked("CHAR_ARCT");
        SetUnlocked("CHAR_DOCT");
        SetUnlocked("CHAR_DTCT");
        SetUnlocked("MUS_RunbowRaveIntro");
        SetUnlocked("CHAR_STMP");
        SetUnlocked("MUS_AnimeIntro");
        SetUnlocked("CHAR_MAGC");
        SetUnlocked("CHAR_SPCE");
        SetUnlocked("CHAR_SPST");
        SetUnlocked("MUS_SpaceGrooveIntro");
        SetUnlocked("MUS_SpacePartyIntro");
        SetUnlocked("MUS_SpaceBoss");
        //Gallery Art
        SetUnlocked("ART_001 Run GMP Gallery");
        SetUnlocked("ART_002 King of the Hill GMP Gallery");
        SetUnlocked("ART_003 Arena GMP Gallery");
        SetUnlocked("ART_004 ColourMaster GMP Gallery");
        SetUnlocked("ART_005 Adventure GMP Gallery");
        SetUnlocked("ART_006 Bowhemoth GMP Gallery");
        SetUnlocked("ART_007 The Forgotten Forest Gallery");
        SetUnlocked("ART_008 Lost Luau Gallery");
        SetUnlocked("ART_009 Big House Breakout Gallery");
        SetUnlocked("ART_010 Monster Manor Gallery");
        SetUnlocked("ART_011 Runbow Group Gallery");
        SetUnlocked("ART_012 Rogues Gallery");
        SetUnlocked("ART_013 Satura Gallery");
        SetUnlocked("ART_014 Runbow Splash Screen Gallery");
        SetUnlocked("ART_015 Arena Concept 2");
        SetUnlocked("ART_016 Arena GMP Concept 1");
        SetUnlocked("ART_017 Run GMP Concept");
        SetUnlocked("ART_018 Story Board Trailer 3");
        SetUnlocked("ART_019 Guest Character Storyboard");
        SetUnlocked("ART_020 Adventure Story Boards");
        SetUnlocked("ART_021 Satura Concept 2");
        SetUnlocked("ART_022 Satura Concept 1");
        SetUnlocked("ART_023 Bowhemoth Concepts 3");
        SetUnlocked("ART_024 Bowhemoth concepts 1");
        SetUnlocked("ART_025 Bowhemoth Concepts 2");
        SetUnlocked("ART_026 Bowhemoth Concepts 4");
        SetUnlocked("ART_027 Bowhemoth Poster Sketches");
        SetUnlocked("ART_028 Enemy Concepts 1");
        SetUnlocked("ART_029 Enemy Designs 1");
        SetUnlocked("ART_030 Tech and Design Notes 1");
        SetUnlocked("ART_031 tech and design notes 2");
        SetUnlocked("ART_032 Tech and Design Notes 3");
        SetUnlocked("ART_033 UI Concepts 1");
        SetUnlocked("ART_034 UI Concepts 2");
        SetUnlocked("ART_035 Environment Concepts 1");
        SetUnlocked("ART_036 Environment Concepts 2");
        SetUnlocked("ART_037 Environment Concepts 3");
        SetUnlocked("ART_038 Hue and Val Face Concepts");
        SetUnlocked("ART_039 Head Concepts");
        SetUnlocked("ART_040 Character Concepts 2");
        SetUnlocked("ART_041 Early Character Concepts");
        SetUnlocked("ART_042 Character Concepts 1");
        SetUnlocked("ART_043 Early Character Concepts 2");
        SetUnlocked("ART_044 Early Environment Concepts 2");
        SetUnlocked("ART_045 Color Environment concepts");
        SetUnlocked("ART_046 Early Environment Concepts 3");
        SetUnlocked("ART_047 Abowmination");
        SetUnlocked("ART_048 Runbow X");
        SetUnlocked("ART_049 Everyone Has Fun");
        SetUnlocked("ART_050 Thank You");
        SetUnlocked("ANIM_BowhemothStart");
        SetUnlocked("ANIM_BowhemothEnd");
        SetUnlocked("ANIM_AdventureStart");
        SetUnlocked("ANIM_AdventureEnd");
        //Space
        SetUnlocked("ART_051 GMP Space");
        SetUnlocked("ART_052 Enemies");
        SetUnlocked("ART_053 Layer 0");
        SetUnlocked("ART_054 Design and Tech Notes");
        SetUnlocked("ART_055 Environment Concepts");
        SetUnlocked("ART_056 Poster Concept");
        SetUnlocked("ART_057 Casey LD Concepts 1");
        SetUnlocked("ART_058 Casey LD Concepts 2");
        SetUnlocked("ART_059 Narrative Image 2");
        SetUnlocked("ART_060 Funny Sketches");
        SetUnlocked("ART_061 Plunto Concepts");
        SetUnlocked("ART_062 Space Poster Sauced");
		//Animations
		SetUnlocked("ANIM_SpaceStartAnim");
		SetUnlocked("ANIM_SpaceEndAnim");
        // One save covers every key granted above.
        SaveUnlocks();
    }

    /// <summary>
    /// Unlocks Lilac if you own her DLC
    /// </summary>
    public static void UnlockLilac()
    {
        // Each pack method follows this pattern: it does nothing unless CheckDLC (or UnlockAll)
        // put the pack into dlcs.
        if (dlcs.Contains(DownloadableContent.lilac))
        {
            SetUnlocked("CHAR_LILC_GUEST");
            SaveUnlocks();
        }
    }

    /// <summary>
    /// Unlocks snowman and winter track if you own the winter pack
    /// </summary>
    public static void UnlockWinterPack()
    {
        if (dlcs.Contains(DownloadableContent.winterPack))
        {
            SetUnlocked("MUS_WinterLoop");
            SetUnlocked("CHAR_SNOW");
            SetUnlocked("CHAR_ARCT");
            SaveUnlocks();
        }
    }

    /// <summary>
    /// Unlocks doctor and detective if you own the pro pack
    /// </summary>
    public static void UnlockProfessionalPack()
    {
        if (dlcs.Contains(DownloadableContent.professionalPack))
        {
            SetUnlocked("CHAR_DOCT");
            SetUnlocked("CHAR_DTCT");
            SaveUnlocks();
        }
    }

    /// <summary>
    /// Unlocks steampunk and cutscene if you own the pack
    /// </summary>
    public static void UnlockSteampunkPack()
    {
        if (dlcs.Contains(DownloadableContent.steampunkPack))
        {
            SetUnlocked("MUS_RunbowRaveIntro");
            SetUnlocked("CHAR_STMP");
            SaveUnlocks();
        }
    }

    /// <summary>
    /// Unlocks anime characters and cutscene if you own the anime pack
    /// </summary>
    public static void UnlockAnimePack()
    {
        if (dlcs.Contains(DownloadableContent.animePack))
        {
            SetUnlocked("MUS_AnimeIntro");
            SetUnlocked("CHAR_MAGC");
            SaveUnlocks();
        }
    }

    /// <summary>
    /// Unlocks the space character, space music and boss track if you own the space adventure
    /// </summary>
    public static void UnlockSpaceAdventure()
    {
        // Unlike the other pack methods this one does not call SaveUnlocks, so these keys are held
        // only in memory until a later SaveUnlocks call writes the list.
        if (dlcs.Contains(DownloadableContent.spaceAdventure))
        {
            SetUnlocked("CHAR_SPCE");
            SetUnlocked("MUS_SpaceGrooveIntro");
            SetUnlocked("MUS_SpacePartyIntro");
            SetUnlocked("MUS_SpaceBoss");
        }
    }

    /// <summary>
    /// Resets all unlock
    /// </summary>
    public static void ResetUnlocks()
    {
        // Clearing the flag lets the next Init reload from the save; saved data and dlcs are left
        // as they are.
        initialized = false;
        unlocks = new List<string>();
    }

    /// <summary>
    /// Checks which DLCs have been purchased and marks those as owned
    /// </summary>
    public static void CheckDLC()
    {
        // A fresh list means repeated calls reflect only the current query, not earlier ones.
        dlcs = new List<DownloadableContent>();
        // Size of the title array handed to the plugin and the most titles the listing may report.
        uint titleCapacity = 8192;
        uint titleCount = 0;
        // Buffer passed to AOC_OpenTitle for each title.
        byte[] aocTransferId = new byte[88];

        WiiUAocPlugin.AOCStatus pstatus = WiiUAocPlugin.AOCStatus.AOC_STATUS_OK;
        WiiUAocPlugin.FSStatus pfstatus = WiiUAocPlugin.FSStatus.FS_STATUS_OK;

        WiiUAocPlugin.AOC_TitleListType[] list = new WiiUAocPlugin.AOC_TitleListType[titleCapacity];
        // The plugin reports its status through the two ref values.
        WiiUAocPlugin.AOC_Intialize(titleCapacity, ref pstatus, ref pfstatus);
        // Fills list and sets titleCount; only the first titleCount entries are read below.
        pstatus = WiiUAocPlugin.AOC_ListTitle(ref titleCount, ref list, titleCapacity);
        UnityEngine.Debug.Log("pNumTitles: " + titleCount.ToString());
        for (int i = 0; i < titleCount; i++)
        {
            WiiUAocPlugin.AOC_TitleListType tlt = list[i];
            ulong titleid = tlt.titleId;
            pstatus = WiiUAocPlugin.AOC_OpenTitle(ref aocTransferId, ref tlt);
            // Six purchase slots are queried per title, one for each index in inDex, and each
            // result lands in isPurchased at the same position.
            uint checkPriceCount = 6;
            bool[] isPurchased = new bool[checkPriceCount];
            for(int j = 0; j < checkPriceCount; j++)
            {
                isPurchased[j] = false;
            }
            ushort[] inDex = {16, 17, 18, 19, 20, 21};
            pstatus = WiiUAocPlugin.AOC_GetPurchaseInfo(ref isPurchased, titleid, inDex, checkPriceCount);
            // If the purchase query fails for a title, nothing is added for it, but the title is
            // still closed below.
            if ((int)pstatus == (int)WiiUAocPlugin.AOCStatus.AOC_STATUS_OK)
            {
                // Slot position maps to a pack: 0 lilac, 1 winter, 2 professional, 3 anime, 4
                // steampunk, 5 space. For example, results {true,false,false,false,false,true} add
                // lilac and spaceAdventure.
                for (int j = 0; j < isPurchased.Length; j++)
                {
                    if (j == 0 && isPurchased[j])
                    {
                        dlcs.Add(DownloadableContent.lilac);
                    }
                    if (j == 1 && isPurchased[j])
                    {
                        dlcs.Add(DownloadableContent.winterPack);
                    }
                    if (j == 2 && isPurchased[j])
                    {
                        dlcs.Add(DownloadableContent.professionalPack);
                    }
                    if (j == 3 && isPurchased[j])
                    {
                        dlcs.Add(DownloadableContent.animePack);
                    }
                    if (j == 4 && isPurchased[j])
                    {
                        dlcs.Add(DownloadableContent.steampunkPack);
                    }
                    if (j == 5 && isPurchased[j])
                    {
                        dlcs.Add(DownloadableContent.spaceAdventure);
                    }
                }
            }
            // Each title opened above is closed before the next one is read.
            pstatus = WiiUAocPlugin.AOC_Close(ref tlt);
        }
        // Shuts the plugin down after all titles are handled, pairing with AOC_Intialize.
        WiiUAocPlugin.AOC_Finalize(ref pstatus, ref pfstatus);
    }
}
