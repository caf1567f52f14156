/*
 * Manages a run through the chain of scenes named "BH" plus a number. A single instance survives
 * Awake. The start-animation scene resets the shared timer and death count and discards its own
 * copy. In the level scenes, Update preloads the next BH scene with activation held back, adds to
 * the run timer, shows time and deaths on a TextMesh near the camera and fades a black overlay.
 * LoadNext starts a fade to black; once the screen is fully black, the preloaded scene is allowed
 * to activate.
 */
using UnityEngine;
using System.Collections;

public class BowhemothManager : MonoBehaviour
{
	public static BowhemothManager bowhemothManager = null;
	private AsyncOperation async;
	private Texture2D fadeBlack;
	public static float timer;
	/// <summary>
	/// These statics outlive scene loads and instance destruction; they are reset only in the
	/// start-animation scene.
	/// </summary>
	public static int deaths;
    private bool leaving;
	public int currLevel;
	/// <summary>
	/// No preload happens on this level, and LoadNext does nothing here.
	/// </summary>
	public int lastLevel = 34;
	public float fadeTime = 1f;
	public TextMesh statText;
	private bool waitForRespawn;

	private string seconds = string.Empty;
	private string minutes = string.Empty;
	/// <summary>
	/// Opacity of the black overlay, where 1 is fully black. It starts black and fades in, or
	/// starts clear when a LevelTransition exists.
	/// </summary>
	private float currAlpha = 1f;

	private void Awake()
	{
		if (BowhemothManager.bowhemothManager != null && BowhemothManager.bowhemothManager != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		BowhemothManager.bowhemothManager = this;
	}

	private void Start()
	{
		if (Application.loadedLevelName == "BowhemothStartAnim")
		{
			BowhemothManager.timer = 0f;
			BowhemothManager.deaths = 0;
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			if (!MusicManager.GetIsPlaying("TheBowhemoth"))
			{
				MusicManager.Play("TheBowhemoth", true, 0f, false);
			}

			if (LevelTransition.instance != null)
			{
				this.currAlpha = 0f;
			}
			// A 1x1 black texture that OnGUI stretches over the whole screen.
			this.fadeBlack = new Texture2D(1, 1);
			this.fadeBlack.SetPixel(0, 0, Color.black);
			this.fadeBlack.Apply();
			if (this.statText == null)
			{
				this.statText = base.gameObject.GetComponent<TextMesh>();
			}
			SaveManager.SaveData(false);
		}
	}

	private void OnDestroy()
	{
		this.Abort();
	}

	private void Update()
	{
		if (BowhemothManager.bowhemothManager == null)
		{
			BowhemothManager.bowhemothManager = this;
		}
		// Starts the preload only once per instance, because async stays set afterwards.
		if (this.async == null && LevelTransition.instance == null && this.currLevel != this.lastLevel)
		{
			base.StartCoroutine(PrepareNext());
		}
		BowhemothManager.timer += Time.deltaTime;
		if (base.transform.parent == null && !this.waitForRespawn && !this.leaving)
		{
			base.transform.parent = Camera.main.transform;
		}
		// Keeps the text at camera-local (21, 12, 0) on every frame.
		base.transform.localPosition = Vector3.up * 12f + Vector3.right * 21f;
		// Under an hour the format is m:ss, for example 75 gives "1:15". From an hour on it is
		// h:mm:ss, for example 3725 gives "1:02:05".
		if (BowhemothManager.timer < 3600f)
		{
			this.seconds = string.Empty + Mathf.FloorToInt(BowhemothManager.timer % 60f);
			if (this.seconds.Length == 1)
			{
				this.seconds = "0" + this.seconds;
			}
            statText.text = Mathf.FloorToInt(BowhemothManager.timer / 60f) + ":" + seconds + '\n' + deaths + " " + LocalizationDictionary.Translate("deaths");
		}
		else
		{
			this.seconds = string.Empty + Mathf.FloorToInt(BowhemothManager.timer % 60f);
			if (this.seconds.Length == 1)
			{
				this.seconds = "0" + this.seconds;
			}
			this.minutes = string.Empty + Mathf.FloorToInt(BowhemothManager.timer % 3600f / 60f);
			if (this.minutes.Length == 1)
			{
				this.minutes = "0" + this.minutes;
			}
            statText.text = Mathf.FloorToInt(BowhemothManager.timer / 3600f) + ":" + minutes + ":" + seconds + '\n' + deaths + " " + LocalizationDictionary.Translate("deaths");
		}
		if (this.leaving)
		{
			if (this.currAlpha < 1f)
			{
				// Reaches full black in fadeTime seconds, and only then lets the preloaded scene
				// activate.
				this.currAlpha = Mathf.MoveTowards(this.currAlpha, 1f, Time.deltaTime / this.fadeTime);
			}
			else if (this.async != null)
			{
				this.async.allowSceneActivation = true;
			}
		}
		else if (this.currAlpha > 0f)
		{
			this.currAlpha = Mathf.MoveTowards(this.currAlpha, 0f, Time.deltaTime / this.fadeTime);
		}
	}

	public void LoadNext()
	{
		if (this.currLevel != this.lastLevel)
		{
			this.leaving = true;
		}
	}

	public bool GetLeaving()
	{
		return this.leaving;
	}

	public bool GetFading()
	{
		return this.currAlpha > 0f;
	}

	public bool GetAsyncSafe()
	{
		return this.async == null;
	}

	/// <summary>
	/// Stops Update from re-parenting the text to the camera and returns the current level's scene
	/// name.
	/// </summary>
	public string Respawn()
	{
		this.waitForRespawn = true;
		return "BH" + this.currLevel;
	}
	
	private IEnumerator PrepareNext()
	{
		// With allowSceneActivation false, the scene loads in the background but does not activate
		// until the flag is set to true.
		this.async = Application.LoadLevelAsync("BH" + (this.currLevel + 1));
		this.async.allowSceneActivation = false;
		yield return null;
	}

	/// <summary>
	/// Lets any pending load activate; OnDestroy calls this.
	/// </summary>
	public void Abort()
	{
		if (this.async != null)
		{
			this.async.allowSceneActivation = true;
		}
	}

	private void OnGUI()
	{
		if (this.currAlpha > 0f)
		{
			// Scaling white by the alpha also scales the colour's alpha, so the texture is drawn
			// with that opacity.
			GUI.color = Color.white * this.currAlpha;
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), this.fadeBlack);
		}
	}
}
