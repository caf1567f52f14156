/*
 * Each frame, shows one chosen menu setting on this object. Text settings are rewritten through
 * the localized text component only when their string changes. Volume settings slide the object
 * between two x positions, and the palette setting recolours paired swatch sprites.
 */
using UnityEngine;

public class SettingsVisibility : MonoBehaviour
{
	public Settings getInfoFrom;
	public SpriteRenderer[] paletteSprites1;
	public SpriteRenderer[] paletteSprites2;
	public float sliderXAtZero;
	public float sliderXAtOne;

	//reference things
	private LocalizedText myText;
	/// <summary>
	/// The slider's zero position keeps the starting y and z, so volume updates only move x.
	/// </summary>
	private Vector3 zeroPos;
	private float zeroToOne;
	
	//text
	private string prevText = string.Empty;
	/// <summary>
	/// Stays empty for volume and palette settings, matching prevText, so those settings never
	/// write text.
	/// </summary>
	private string currText = string.Empty;
	
	void Start ()
	{
		//reference things
		myText = GetComponent<LocalizedText>();
		
		//zeros
		zeroPos = new Vector3(sliderXAtZero, this.transform.localPosition.y, this.transform.localPosition.z);
		// Slider travel distance: with ends at -2 and 2 this is 4, so a volume of 0.5 places the
		// object at x = 0.
		zeroToOne = sliderXAtOne - sliderXAtZero;
	}
	
	void Update ()
	{
		switch(getInfoFrom)
		{
		case Settings.difficulty:
			currText = MenuObjectSettings.difficulty.ToString();
			break;
			
		case Settings.rounds:
			currText = MenuObjectSettings.rounds.ToString();
			break;
			
		case Settings.music:
			currText = MenuObjectSettings.music.ToString();
			break;
			
		case Settings.powerups:
			currText = MenuObjectSettings.powerups.ToString();
			break;

		case Settings.language:
			currText = LocalizationDictionary.language.ToString();
			break;

		case Settings.fun:
			currText = MenuObjectSettings.fun.ToString();
			break;

		case Settings.musicVol:
			// Volume is used as a 0 to 1 fraction; values outside that range place the object
			// beyond the two ends.
			this.transform.localPosition = zeroPos + new Vector3(zeroToOne * MenuObjectSettings.musicVolume, 0f, 0f);
			break;

		case Settings.sfxVol:
			this.transform.localPosition = zeroPos + new Vector3(zeroToOne * MenuObjectSettings.sfxVolume, 0f, 0f);
			break;

		case Settings.voicesVol:
			this.transform.localPosition = zeroPos + new Vector3(zeroToOne * MenuObjectSettings.voicesVolume, 0f, 0f);
			break;

		case Settings.palette:

			if(paletteSprites1.Length > 0)
			{
				// Shuffle shows one sample from each of four palettes instead of a single palette,
				// so both sprite arrays need at least four entries.
				if(MenuObjectSettings.palette == ColourPalette.shuffle)
				{
					paletteSprites1[0].color = GameManager.instance.colourPalettes[(int)ColourPalette.standard].colours[(int)PaletteColours.background];
					paletteSprites2[0].color = GameManager.instance.colourPalettes[(int)ColourPalette.standard].colours[(int)PaletteColours.accentBG];
					paletteSprites1[1].color = GameManager.instance.colourPalettes[(int)ColourPalette.space].colours[(int)PaletteColours.background];
					paletteSprites2[1].color = GameManager.instance.colourPalettes[(int)ColourPalette.space].colours[(int)PaletteColours.bloodySpace];
					paletteSprites1[2].color = GameManager.instance.colourPalettes[(int)ColourPalette.nightmare].colours[(int)PaletteColours.accentBG];
					paletteSprites2[2].color = GameManager.instance.colourPalettes[(int)ColourPalette.nightmare].colours[(int)PaletteColours.highlight];
					paletteSprites1[3].color = GameManager.instance.colourPalettes[(int)ColourPalette.greyscale].colours[(int)PaletteColours.accentBG];
					paletteSprites2[3].color = GameManager.instance.colourPalettes[(int)ColourPalette.greyscale].colours[(int)PaletteColours.highlight];
				}
				else
				{
					for(int i = 0; i < 4; i++)
					{
						// At each index, both arrays take the same colour, using colours 0 to 3 of
						// the selected palette.
						paletteSprites1[i].color = GameManager.instance.colourPalettes[(int)MenuObjectSettings.palette].colours[i];
						paletteSprites2[i].color = GameManager.instance.colourPalettes[(int)MenuObjectSettings.palette].colours[i];
					}
				}
			}

			break;


		}
		
		//Write the text
		if(myText && prevText != currText)
		{
			//this is a one time thing, so that i don't have to process the localization every frame
			myText.Write(currText, false, Language.none);
			prevText = currText;
		}
	}
}
