/*
 * Plays audio clips found by path under the Sound resources folder. A clip at pitch exactly 1 that
 * need not survive a scene load goes through Unity's PlayClipAtPoint. Any other clip gets a
 * temporary GameObject with its own AudioSource. Volume comes from two shared static fields, one
 * for player sounds and one for all other effects, and is read only when each sound starts. The
 * voice and taunt helpers build clip paths from a Val/Hue choice or a costume code; for a costume,
 * GetNumRand says how many numbered variants exist so one can be picked at random. A negative
 * pitch anywhere here means a random spread around 1 rather than a literal pitch.
 */
using UnityEngine;

public static class SoundManager
{

    //sound clip holder for when initialising (save memory perhaps)
    private static AudioClip[] soundHolder;

    // Player's voice will come through an audio source that is on them, do SFX need to though?
    public static float playerVol = 1;
    /// <summary>
    /// Both volumes are copied into PlayClipAtPoint or the AudioSource at the moment a sound
    /// starts, so changing them later does not alter sounds already playing.
    /// </summary>
    public static float sfxVol = 1;

    public static void Init()
    {
        // Loads every AudioClip under Resources/Sound into one array; calling again replaces the
        // earlier array.
        soundHolder = Resources.LoadAll<AudioClip>("Sound/");
    }

    /// <summary>
    /// Loads the clip from Resources on every call, then branches exactly like the AudioClip
    /// overload. Returns false when nothing exists at "Sound/" plus the given path, so callers can
    /// detect a missing name.
    /// </summary>
    public static bool Play(string newClip, bool isPlayer = false, float pitch = 1f, bool persist = false)
    {
        AudioClip tempClip = Resources.Load<AudioClip>("Sound/" + newClip);

        if (tempClip != null)
        {
            // PlayClipAtPoint cannot set pitch or keep its object across scene loads, so any pitch
            // other than exactly 1, or a persist request, goes to PlayPitched. The sound is placed
            // at the world origin.
            if ((pitch == 1) && !persist)
            {
                AudioSource.PlayClipAtPoint(tempClip, Vector3.zero, isPlayer ? playerVol : sfxVol);
            }
            else
            {
                PlayPitched(tempClip, isPlayer, pitch, persist);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Same branching as the string overload without the Resources lookup; a null clip plays
    /// nothing and returns false.
    /// </summary>
    public static bool Play(AudioClip tempClip, bool isPlayer = false, float pitch = 1f, bool persist = false)
    {
        if (tempClip != null)
        {
            if ((pitch == 1) && !persist)
            {
                AudioSource.PlayClipAtPoint(tempClip, Vector3.zero, isPlayer ? playerVol : sfxVol);
            }
            else
            {
                PlayPitched(tempClip, isPlayer, pitch, persist);
            }

            return true;
        }
        return false;
    }

    // Gets the volume level of the given type
    public static float GetVolume(bool isPlayer = false)
    {
        return isPlayer ? playerVol : sfxVol;
    }

    //pitch range
    public static float GetPitch(float pitch)
    {
        if (pitch < 0)
        {
            pitch = Random.Range(1 - Mathf.Abs(pitch), 1 + Mathf.Abs(pitch));
        }

        return pitch;
    }

    //plays the specificed player voice
    public static bool PlayVoice(string newClip, bool isVal = false, int playerNum = 0, int numRand = 0, string costumeCode = "CURRENT")
    {
        if (costumeCode == "CURRENT")
        {
            // Example: clip "Jump", isVal true, numRand 3 gives "Player/Val/Val0Jump" followed by
            // 1, 2 or 3, because the integer Random.Range excludes its upper bound; numRand 0 adds
            // no suffix.
            newClip = "Player/" + (isVal ? "Val/Val" : "Hue/Hue") + 0 + newClip + (numRand > 0 ? System.String.Empty + Random.Range(1, numRand + 1) : System.String.Empty);

            return Play(newClip, true, -0.05f);
        }
        else
        {
            if (costumeCode == "SPST")
            {
                costumeCode = "STUR";   //Force Shotgun to use Staff sounds because of loading issues.
            }

            // On this branch the caller's numRand is replaced. A count of 0, from an unlisted code
            // or clip, skips playback and falls through to return false.
            numRand = GetNumRand(newClip, costumeCode);
            if (numRand != 0)
            {
                // Example: costume "STUR" and clip "Hit" give a count of 3, so the path is
                // "Player/STUR/STURHit" followed by 1, 2 or 3.
                newClip = "Player/" + costumeCode + "/" + costumeCode + newClip + (numRand > 0 ? System.String.Empty + Random.Range(1, numRand + 1) : System.String.Empty);

                return Play(newClip, true);
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the object generated to play the audio, so you can add the effect on it with dialzone :D
    /// </summary>
    public static AudioSource PlayTaunt(bool isVal = false, int playerNum = 0, string costumeCode = "CURRENT")
    {
        AudioClip tempClip;
        if (costumeCode == "CURRENT")
        {
            tempClip = Resources.Load<AudioClip>("Sound/" + "Player/" + (isVal ? "Val/Val" : "Hue/Hue") + 0 + "Taunt");
        }
        else
        {
            if (costumeCode == "SPST")
            {
                costumeCode = "STUR";   //Force Shotgun to use Staff sounds because of loading issues.
            }

            tempClip = Resources.Load<AudioClip>("Sound/" + "Player/" + costumeCode + "/" + costumeCode + "Taunt");
        }

        if (tempClip != null)
        {
            //create the audio source
            GameObject soundObject = new GameObject();
            soundObject.AddComponent<AudioSource>();

            //setup audio source settings...
            soundObject.audio.loop = false;
            soundObject.audio.clip = tempClip;
            soundObject.audio.volume = playerVol;

            //play the sound
            soundObject.audio.Play();

            //schedule for destruction when sound completes, plus a tiny bit for safe measure
            Object.Destroy(soundObject, tempClip.length + 0.1f);

            return soundObject.audio;
        }

        return null;
    }

    /// <summary>
    /// Uses the same "Sound/" path rule as Play(string) but only returns the clip, or null when
    /// none exists.
    /// </summary>
    public static AudioClip GetClip(string newClip)
    {
        return Resources.Load<AudioClip>("Sound/" + newClip);
    }

    /// <summary>
    /// Maps a small integer to a clip under Player/Combat, played at player volume with pitch -0.1,
    /// which gives a random pitch from 0.9 to 1.1. Any value outside 0 to 6 falls back to PunchMiss
    /// at pitch exactly 1, which goes through PlayClipAtPoint.
    /// </summary>
    public static bool PlayCombat(int priority = 0)
    {
        if (priority == 0)
        {
            return Play("Player/Combat/PunchMiss", true, -0.1f);
        }
        else if (priority == 1)
        {
            return Play("Player/Combat/PunchMiss", true, -0.1f);
        }
        else if (priority == 2)
        {
            return Play("Player/Combat/GroundSmashWhoosh", true, -0.1f);
        }
        else if (priority == 3)
        {
            return Play("Player/Combat/HeadBashWhoosh", true, -0.1f);
        }
        else if (priority == 4)
        {
            return Play("Player/Combat/DashWhoosh", true, -0.1f);
        }
        else if (priority == 5)
        {
            return Play("Player/Combat/GroundSmashImpact", true, -0.1f);
        }
        else if (priority == 6)
        {
            return Play("Player/Combat/GroundSmashFlips", true, -0.1f);
        }

        return Play("Player/Combat/PunchMiss", true);
    }

    public static bool PlayMenuScroll(int dir = 2)
    {
        // The default dir 2 gives pitch 1.0 and so uses PlayClipAtPoint. dir 0 gives 0.9, dir 1
        // gives 0.95 and dir 3 gives 1.05, each through PlayPitched.
        return Play("GUI/MenuScroll", false, 0.9f + 0.05f * dir);
    }

    /// <summary>
    /// Pitch is a per-source setting, so each call makes a new GameObject with its own AudioSource.
    /// That object removes itself once the clip has finished.
    /// </summary>
    private static void PlayPitched(AudioClip tempClip, bool isPlayer, float pitch, bool persist)
    {
        if (pitch < 0)
        {
            // Same spread rule as GetPitch, applied before the pitch is stored on the source.
            pitch = Random.Range(1 - Mathf.Abs(pitch), 1 + Mathf.Abs(pitch));
        }
        GameObject soundObject = new GameObject();

        if (persist)
            Object.DontDestroyOnLoad(soundObject);

        soundObject.AddComponent<AudioSource>();

        soundObject.audio.loop = false;

        soundObject.audio.pitch = pitch;
        soundObject.audio.clip = tempClip;
        soundObject.audio.volume = isPlayer ? playerVol : sfxVol;

        soundObject.audio.Play();

        // Playback at pitch p takes length/p seconds. Example: a 2 s clip at pitch 0.8 plays for
        // 2.5 s, so the object is destroyed after 2.6 s.
        Object.Destroy(soundObject, tempClip.length / pitch + 0.1f);
    }

    static void InitAsyncLoader()
    {
    }

    //No time to optimize, get this out >.<
    static int GetNumRand(string newClip, string costumeCode)
    {
        if (costumeCode == "ARID")
        {
            if (newClip == "DoubleJump") return 2;
            if (newClip == "Hit") return 3;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "CHAR")
        {
            if (newClip == "DoubleJump") return 2;
            if (newClip == "Hit") return 1;
            if (newClip == "Jump") return 2;
            if (newClip == "Select") return 2;
        }
        else if (costumeCode == "CLON")
        {
            if (newClip == "DoubleJump") return 0;
            if (newClip == "Hit") return 0;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 2;
        }
        else if (costumeCode == "CMDG")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 2;
            if (newClip == "Jump") return 2;
            if (newClip == "Select") return 3;
        }
        else if (costumeCode == "CMDV")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 2;
            if (newClip == "Jump") return 2;
            if (newClip == "Select") return 3;
        }
        else if (costumeCode == "GNVT")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 1;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "HPLD")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 0;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "JUAN")
        {
            if (newClip == "DoubleJump") return 3;
            if (newClip == "Hit") return 3;
            if (newClip == "Jump") return 3;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "LILC")
        {
            if (newClip == "DoubleJump") return 2;
            if (newClip == "Hit") return 3;
            if (newClip == "Jump") return 2;
            if (newClip == "Select") return 2;
        }
        else if (costumeCode == "MTMD")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 1;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "RUST")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 1;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "SHVL")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 2;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 2;
        }
        else if (costumeCode == "SKIT")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 3;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 2;
        }
        else if (costumeCode == "SPBL")
        {
            if (newClip == "DoubleJump") return 2;
            if (newClip == "Hit") return 2;
            if (newClip == "Jump") return 3;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "STUR")
        {
            if (newClip == "DoubleJump") return 3;
            if (newClip == "Hit") return 3;
            if (newClip == "Jump") return 3;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "TESL")
        {
            if (newClip == "DoubleJump") return 2;
            if (newClip == "Hit") return 1;
            if (newClip == "Jump") return 2;
            if (newClip == "Select") return 2;
        }
        else if (costumeCode == "TOST")
        {
            if (newClip == "DoubleJump") return 3;
            if (newClip == "Hit") return 3;
            if (newClip == "Jump") return 3;
            if (newClip == "Select") return 1;
        }
        else if (costumeCode == "UNTY")
        {
            if (newClip == "DoubleJump") return 3;
            if (newClip == "Hit") return 3;
            if (newClip == "Jump") return 3;
            if (newClip == "Select") return 2;
        }
        else if (costumeCode == "XEOD")
        {
            if (newClip == "DoubleJump") return 1;
            if (newClip == "Hit") return 2;
            if (newClip == "Jump") return 1;
            if (newClip == "Select") return 1;
        }
        // Reached by unknown costume codes and by clip names not listed under a known code.
        return 0;
    }

}
