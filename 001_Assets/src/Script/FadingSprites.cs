/*
 * Cycles a SpriteRenderer through the sprites array in a loop, fading each one in and out. Each
 * sprite is held fully opaque for showSeconds, faded out over half of transitionSeconds, swapped
 * for the next sprite (wrapping to the first), then faded back in over the other half. When a
 * child LocalizedText exists, the matching entry of strings is written on each swap, and its
 * TextMesh alpha follows the sprite's alpha.
 */
using UnityEngine;

public class FadingSprites : MonoBehaviour
{
		public Sprite[] sprites;
		public string[] strings;
		public Color[] stringColours;
		private SpriteRenderer mySprite;
		private LocalizedText myText;
		private int currentSprite;
		/// <summary>
		/// Phase of the cycle: 0 holds, 1 fades out, 2 fades in; timer restarts at zero on every
		/// phase change.
		/// </summary>
		private int state;
		private float timer;
		private float transparency = 1;
		public float showSeconds;
		public float transitionSeconds;
		// Use this for initialization
		void Start ()
		{
				mySprite = GetComponent<SpriteRenderer> ();
				mySprite.sprite = sprites [0];
				myText = GetComponentInChildren<LocalizedText>();
				if (myText != null && strings != null && strings.Length > 0)	myText.Write(strings[0], false, Language.none);
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (mySprite) {
						timer += Time.deltaTime;
						switch (state) {
						case 0:
								transparency = 1;
								if (timer >= showSeconds) {
										timer = 0;
										state = 1;
								}
								break;
						case 1:
								// With transitionSeconds 2 and timer 0.5, t is 0.5 and alpha is
								// 0.5; Lerp clamps t, so alpha stays at 0 past the end.
								transparency = Mathf.Lerp (1, 0, timer / (transitionSeconds / 2));
								if (timer >= transitionSeconds / 2) {
										timer = 0;
										state = 2;
										// Sprite and text change while fully transparent, so the
										// swap is not seen.
										currentSprite++;
										if (currentSprite == sprites.Length)
												currentSprite = 0;
										mySprite.sprite = sprites [currentSprite];
										if (myText != null && strings != null && strings.Length > currentSprite)
										myText.Write(strings [currentSprite], false, Language.none);
								}
								break;
						case 2:
								transparency = Mathf.Lerp (0, 1, timer / (transitionSeconds / 2));
								if (timer >= transitionSeconds / 2) {
										timer = 0;
										state = 0;
								}
								break;
						}
						Color newColor = new Color (mySprite.color.r, mySprite.color.g, mySprite.color.b, transparency);
						mySprite.color = newColor;
						if (myText != null && stringColours.Length > currentSprite)
						{
							// Colour comes from the current entry of stringColours, with alpha
							// replaced by the sprite's.
							Color newColorString = new Color(stringColours[currentSprite].r, stringColours[currentSprite].g, stringColours[currentSprite].b, transparency);
							myText.GetComponent<TextMesh>().color = newColorString;
						}
				}
		}
}
