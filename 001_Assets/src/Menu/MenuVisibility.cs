/*
 * Shows, hides and animates one menu element each frame based on the selection state of a watched
 * MenuObject (lookAt, plus any alsoLookAt). A selected state pops the object out and back, swaps
 * colours, starts the animator, particles and movie. Deselection undoes each of these. Visibility
 * is then narrowed by controller count, game mode and owned DLC before the renderer is toggled.
 */
using UnityEngine;

public class MenuVisibility : MonoBehaviour
{
	//this is a box management script, not a menu one!
    public bool invisibleWhenSelected; //shows up when unselected
	public bool invisibleWhenUnselected;
	/// <summary>
	/// Visibility then comes from lookAt's extraordinaryCircumstances flag instead of starting
	/// true.
	/// </summary>
	public bool visibleUnderExtraordinaryCircumstances; //only shows up under a circumstance set by code
	/// <summary>
	/// Only checked when above 1. Values of 0 or 1 impose no controller requirement.
	/// </summary>
	public int withAmountOfControllers;

	public bool moveWhenSelect; // this just move the sprite a tad
	public float popDistance = 0.5f;

	/// <summary>
	/// An empty array means the object is visible in every game mode.
	/// </summary>
	public int[] visibleInGameModes;

	public bool dontMove; //to use between the secret selections
	public bool animated;

	public GameObject particlesObject;
	public SpriteRenderer galleryLockedSymbol;

	//colours
	public Color colourWhenSelected = new Color(0f, 0f, 0f, 0f);
	public Color colourWhenUnselected = new Color(0f, 0f, 0f, 0f);
	
	//movies
	public string movieName = string.Empty; 
	private MovieTexture movTexture;

	//generalities
	public GameObject lookAt;
	public MenuObject[] alsoLookAt;
	public bool write;
	/// <summary>
	/// The object is hidden once this DLC is owned. NONE turns the check off.
	/// </summary>
	public DownloadableContent hideWithDlc;

    //for pop
    private bool movingUp = false;
    private bool movingDown = false;
    private bool disPopping = false;
    private Renderer renderedThing;
    private Vector3 originalPosition;
    private Vector3 targetPosition;
    private Vector3 popPosition;
    private float timeCounter;
	private GameObject particles;
	private GameManager gameManager;
	private bool changesColour;
	private SpriteRenderer sprite;
	private TextMesh textMesh;
	private float timeSelected = 0f;
	private MenuObject lookAtMenuObject;
	
	void Start ()
	{
		gameManager = GameManager.instance;
		// Defaults to watching this object's own MenuObject.
		if(lookAt == null) lookAt = this.gameObject;
		lookAtMenuObject = lookAt.GetComponent<MenuObject>();

		renderedThing = gameObject.GetComponent<Renderer>();
		if(renderedThing == null)
		{
			renderedThing = gameObject.GetComponent<MeshRenderer>();
		}

		sprite = GetComponent<SpriteRenderer>();
		textMesh = GetComponent<TextMesh>();

		if (colourWhenSelected != new Color(0f, 0f, 0f, 0f))
		{
			changesColour = true;
		}

		UpdatePositions();

		// The movie comes from Resources/Movies, and its sound plays through an AudioSource, added
		// here if missing.
		if(movieName != string.Empty)
		{
			movTexture = Resources.Load<MovieTexture>("Movies/" + movieName);
			renderer.material.mainTexture = movTexture;
			if( !audio ) gameObject.AddComponent("AudioSource");
			audio.clip = movTexture.audioClip;
		}

		// Gallery items named "ACHV_<id>" show the symbol when achievement <id> is earned. Other
		// names are looked up whole in UnlockTracker.
		if(galleryLockedSymbol != null && lookAtMenuObject.galleryItem.Length > 1)
		{
			string[] splitted = lookAtMenuObject.galleryItem.Split('_');
			if(splitted[0] == "ACHV")
			{
				galleryLockedSymbol.enabled = AchievementTracker.GetAchievement(splitted[1]);
			}
			else
			{
				galleryLockedSymbol.enabled = UnlockTracker.GetUnlocked(lookAtMenuObject.galleryItem);
			}

		}

	}
	
	/// <summary>
	/// Motion advances one step per tick, a tick being a frame where at least 0.01 s has
	/// accumulated. At frame intervals longer than that, every frame is one step. Only x is
	/// compared and y moves in lockstep. With popDistance 0.5, popping up moves 0.3 per tick to x
	/// offsets 0.3, 0.6, then 0.9, which is snapped to 0.75. Settling moves 0.0375 per tick, taking
	/// 7 ticks to reach the 0.5 target.
	/// </summary>
	void Update ()
	{
		timeCounter += Time.deltaTime;


		//Popping things up on mouse over
		if(movingUp == true)
		{
			if(timeCounter >= 0.01f && disPopping == false && dontMove == false)
			{                                                                                    
				if(this.transform.position.x < popPosition.x)
				{
					this.transform.position = this.transform.position + new Vector3((popDistance*3f/5f), (popDistance*3f/5f), 0.0f); //compensate the rotate
					if(this.transform.position.x >= popPosition.x)
					{
						this.transform.position = popPosition;
						disPopping = true;
						movingUp = false;
					}
				}
					
			}
		}
		//Popping things down on mouse off
		if(movingDown == true)
		{
			if(timeCounter >= 0.01f && dontMove == false)
			{
				if(this.transform.position.x > originalPosition.x)
				{
					this.transform.position = this.transform.position - new Vector3((popDistance*3f/5f), (popDistance*3f/5f), 0.0f); //compensate the rotate
					if(this.transform.position.x <= originalPosition.x)
					{
						this.transform.position = originalPosition;
					}
				}
			}
		}
		//Back and forth between popped mouse on and popped mouse off
		if(disPopping == true)
		{
			if(timeCounter >= 0.01f && movingUp == false && dontMove == false)
			{
				if(this.transform.position.x > targetPosition.x)
				{
					this.transform.position = this.transform.position - new Vector3((popDistance*3f/40f), (popDistance*3f/40f), 0.0f); //compensate the rotate
					if(this.transform.position.x <= targetPosition.x)
					{
						this.transform.position = targetPosition;
					}
				}
			}
		}

		if(timeCounter >= 0.01f)
		{
			timeCounter = 0f;
		}
		
		//actual thing about using boxes
		bool visible = true;

		// handle extraordinary circumstances
		if (visibleUnderExtraordinaryCircumstances)
		{
			visible = lookAtMenuObject.extraordinaryCircumstances;
		}
		
		// The flags are ORed over all watched objects. Any selected one wins the branch below. If
		// lookAt has no MenuObject and alsoLookAt is empty, neither branch runs.
		bool isSelected = false;
		bool isUnselected = false;
		if (lookAtMenuObject) {
			isSelected = lookAtMenuObject.selected;
			isUnselected = !lookAtMenuObject.selected;
		}

		if(alsoLookAt != null)
		{
			if(alsoLookAt.Length > 0)
			{
				foreach(MenuObject m in alsoLookAt)
				{
					isSelected |= m.selected;
					isUnselected |= !m.selected;
				}
			}
		}

		if(isSelected)
		{
			movingDown = false;
			if(moveWhenSelect == true && movingUp == false && disPopping == false)
			{
				movingUp = true;
			}

			if(invisibleWhenSelected)
			{
				visible = false;
			}

			//if menuObject is selected
			if(animated)
			{
				if(GetComponent<Animator>())
				{
					GetComponent<Animator>().SetBool("activate", true);
				}
			}

			if(particlesObject && !particles)
			{
				// Spawned 2 units closer on z, once per selection, and destroyed on deselection.
				particles = (GameObject)Instantiate(particlesObject, this.transform.position + new Vector3(0f, 0f, -2f), this.transform.rotation);
			}

			if(changesColour)
			{
				if(sprite)
				{
					sprite.color = colourWhenSelected;
				}
				if(textMesh)
				{
					textMesh.color = colourWhenSelected;
				}
			}

			if(movieName != string.Empty &&
			   movTexture.isPlaying == false)
			{
				movTexture.Play();
				audio.Play();
			}

		}else if(isUnselected)
		{
			movingUp = false;
			disPopping = false;
			if(moveWhenSelect == true && movingDown == false)
			{
				movingDown = true;
			}

			if(invisibleWhenUnselected)
			{
				visible = false;
			}

			//if menuObject is unselected
			if(animated)
			{
				if(GetComponent<Animator>())
				{
					GetComponent<Animator>().SetBool("activate", false);
				}
			}

			if(particlesObject && particles)
			{
				Destroy(particles);
			}
			
			if(changesColour)
			{
				if(sprite)
				{
					sprite.color = colourWhenUnselected;
				}
				if(textMesh)
				{
					textMesh.color = colourWhenUnselected;
				}

			}

			if(movieName != string.Empty &&
			   movTexture.isPlaying == true)
			{
				movTexture.Stop();
				audio.Stop();
			}

		}

		if(withAmountOfControllers > 1)
		{
			visible &= (InputParser.ControllerCount() >= withAmountOfControllers);
		}

		if(visibleInGameModes.Length > 0)
		{
			bool vig = false;
			foreach(int i in visibleInGameModes)
			{
				if(i == gameManager.gameMode)
				{// YOU CAN SEE ME IN THIS MODE
					vig = true;
				}
			}
			visible &= vig;
		}

		if(hideWithDlc != DownloadableContent.NONE)
		{
			if(UnlockTracker.dlcs.Contains(hideWithDlc))
			{
				visible = false;
			}
		}

		//Turn them on or off
		renderedThing.enabled = visible;
	}

	/// <summary>
	/// Recomputes the rest, target (+popDistance) and overshoot (+1.5×popDistance) positions from
	/// the current position. Call it after moving the object, or pops return to the old spot.
	/// </summary>
	public void UpdatePositions()
	{
		originalPosition = this.transform.position;
		targetPosition = originalPosition + new Vector3(popDistance, popDistance, 0f);
		popPosition = originalPosition + new Vector3((popDistance*3f/2f), (popDistance*3f/2f), 0f); //adjust for the rotate
	}
}
