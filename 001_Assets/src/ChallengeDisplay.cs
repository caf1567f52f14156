/*
 * Fills one challenge's info panel. A caller pushes the name, world, description, target times,
 * best record, medal count and difficulty tint into the assigned text meshes and sprites through
 * separate setters. These setters share no state beyond those references. Both medal setters can
 * also spawn a particle effect at the affected icon.
 */
using UnityEngine;

public class ChallengeDisplay : MonoBehaviour {

	public ChallengeMenu challengeMenu;
	
	public LocalizedText nameText;
	public LocalizedText worldText;
	public LocalizedText descriptionText;
	
	public TextMesh[] clearTimesText;
	
	public TextMesh recordText;
	public SpriteRenderer[] recordMedals;
	
	public TextMesh medalsText;
	public GameObject medalIcon;
	
	public GameObject medalParticle;
	
	public Color[] difficultyColors;
	public TextMesh[] coloredText;
	public SpriteRenderer[] medals;
	
	public GameObject[] fragments;

	public Transform grid;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetName(string name) {
		nameText.Write(name, false, Language.none);
	}
	
	/// <summary>
	/// The world is written only when the menu is not in space mode. Offsets -1 to 3 pick a name
	/// and a palette colour, and any other offset leaves the previous text as it was.
	/// </summary>
	public void SetWorld(int worldOffset) {
		if(!challengeMenu.isSpace) {
			if(worldOffset == -1) {
				worldText.Write("satura", false, Language.none);
				worldText.GetComponent<TextMesh>().color = Color.white;
			} else if(worldOffset == 0) {
				worldText.Write("forgotten forest", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[1].colours[0];
			} else if(worldOffset == 1) {
				worldText.Write("lost luau", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[2].colours[3];
			} else if(worldOffset == 2) {
				worldText.Write("breakout", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[3].colours[2];
			} else if(worldOffset == 3) {
				worldText.Write("monster manor", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[4].colours[1];
			}
		}
	}
	
	public void SetDescription(string description) {
		descriptionText.Write(description, false, Language.none);
	}
	
	/// <summary>
	/// Reads exactly the first three entries, so both arrays need at least three. For example,
	/// 125.7 becomes 2 minutes and 5 seconds, padded to 2:05.
	/// </summary>
	public void SetClearTimes(float[] clearTimes) {
		for(int i = 0; i < 3; i++) {
			string seconds = "" + Mathf.FloorToInt(clearTimes[i]%60);
			if(seconds.Length == 1) {
				seconds = "0" + seconds;
			}
			clearTimesText[i].text = Mathf.FloorToInt(clearTimes[i]/60) + ":" + seconds;
		}
	}
	
	public void SetRecord(float record) {
		// A record of -1 means no time has been recorded, and it shows as dashes.
		if(record == -1) {
			recordText.text = "---";
		} else {
			string seconds = "" + Mathf.FloorToInt(record%60);
			if(seconds.Length == 1) {
				seconds = "0" + seconds;
			}
			recordText.text = Mathf.FloorToInt(record/60) + ":" + seconds;
		}
	}
	
	/// <summary>
	/// Medals accumulate, so rating 1 shows the first two and a rating below 0 hides all three.
	/// </summary>
	public void SetRecordMedals(int rating, bool newMedals = false) {
		recordMedals[0].enabled = rating >= 0;
		recordMedals[1].enabled = rating >= 1;
		recordMedals[2].enabled = rating >= 2;
		
		if(newMedals) {
			// The clamp keeps the index within the three medals even for out-of-range ratings, and
			// the particle is offset one unit back on z and 0.2 down.
			Instantiate(medalParticle, recordMedals[Mathf.Clamp(rating, 0, 2)].transform.position - Vector3.forward - Vector3.up*0.2f, Quaternion.identity);
		}
	}
	
	public void SetMedals(int medals, bool newMedals = false) {
		medalsText.text = "" + medals;
		if(newMedals) {
			Instantiate(medalParticle, medalIcon.transform.position - Vector3.forward - Vector3.up*0.2f, Quaternion.identity);
		}
	}
	
	/// <summary>
	/// The difficulty directly indexes difficultyColors, so it must lie within that array. The
	/// medal sprites are reset to black whatever the difficulty.
	/// </summary>
	public void SetDifficultyColor(int difficulty) {
		foreach(TextMesh t in coloredText) {
			t.color = difficultyColors[difficulty];
		}
		foreach(SpriteRenderer s in medals) {
			s.color = Color.black;
		}
	}
}
