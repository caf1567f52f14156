/*
 * Base behaviour for one selectable menu item. While it is selected, Update merges the input of up
 * to nine controller slots and moves the selection to a neighbour with Jump. Jump hands the
 * selection over by calling Select on the target, so in normal use one item reads input at a time.
 * Activation goes through PreActivate, which may check parental controls, and then calls the
 * virtual Activate that subclasses override. The hold timers, the previous axis values and the
 * cooldown are static, so they are shared by every instance and carry over when the selection
 * passes from one item to the next.
 */
using UnityEngine;

public class MenuObject : MonoBehaviour {

	/// <summary>
	/// Jump targets for each input. A null target means that input does nothing here. When
	/// forceStartLanguage is Japanese, toThisInstedIfJapan replaces whatever target Jump is given.
	/// </summary>
	public GameObject left, right, up, down, back, next, nextIfOnlyOneController, start, startIfOnlyOneController, afterXSeconds, toThisInstedIfJapan, transition;
	/// <summary>
	/// Once this item has been selected for more than XSeconds, the selection jumps to
	/// afterXSeconds.
	/// </summary>
	public float XSeconds;
	public float cameraSpeedMultiplier = 1f;
	/// <summary>
	/// With limitedPlayers set, only the slots flagged in whoCanActivate are read. Start sets every
	/// flag to limitedPlayers, so all slots stay allowed until AllowToActivate clears some of them.
	/// </summary>
	public bool selected, extraordinaryCircumstances, onlyByMaster, limitedPlayers;
	/// <summary>
	/// Jump refuses to move onto this item when this is 2 or more and fewer controllers are
	/// connected.
	/// </summary>
	public int withAmountOfControllers;
	/// <summary>
	/// startDelay counts down only while selected, and until it runs out the renderer stays hidden
	/// and the rest of Update is skipped. autoDelay holds back activateAutomatically in the same
	/// way. loadDelay counts down while triggered.
	/// </summary>
	public float startDelay, loadDelay, transitionDelay, autoDelay;
	/// <summary>
	/// dontAccountForPress skips the immediate jump and the direction hook on the first press, so
	/// only the held repeat moves the selection.
	/// </summary>
	public bool blinking, fadingInAndOut, activateWithMenuNext, activateWithMenuBack, activateWithStart, activateWithTouchscreen, dontAccountForPress, activateInColourmasterOnly;
	public bool activateAutomatically;
	public Vector3 cameraPos;
	public float cameraMoveLeftLimit, cameraMoveRightLimit;
	public bool comeBackHere;
	public MenuObject activateAfterMe;
	/// <summary>
	/// When positive, staying selected longer than this many seconds calls BackToLogo.
	/// </summary>
	public float restartGameAfter;
	public Language setLanguage;
	public float galleryZoom;
	public string[] galleryGameName;
	public string galleryItem = "";
	public float gallerySize = 0.5f;
	public string galleryDescription = "";
	public string galleryInstructions = "";
	public AudioSource playWhileSelected;
	public bool isPlayingVoices;
	public bool checkAllowOnline;
	public bool dELETESAVEDATA;

	protected bool triggered;
	protected Renderer myRenderer;
	protected Animator animator;
	/// <summary>
	/// Blinking keeps the renderer on for 1 s and off for 0.5 s, and the first toggle comes after
	/// 1.5 s.
	/// </summary>
	protected float blinkTimer = 1.5f, timeSelected;
	protected GameManager gameManager;
	protected Vector3 cameraTarget;
	protected bool movingCameraStart, movingCameraActivated, transitionStart, alreadyMoved;
	protected bool fading = true;
	public bool activated, blocked;
	/// <summary>
	/// These are static, so a held direction keeps its timing after the selection moves to another
	/// item.
	/// </summary>
	protected static float timePressingDown, timePressingUp, timePressingLeft, timePressingRight,
	previousHorizontal, previousVertical;
	protected static bool firstDown, firstUp, firstLeft, firstRight;
	/// <summary>
	/// The first press moves at once, and a direction held for more than 0.75 s then repeats every
	/// fastCooldown seconds.
	/// </summary>
	protected float normalCooldown = 0.1f, fastCooldown = 0.1f, pressedLongEnough = 0.75f;
	protected float activatedTime, galleryTime;
	/// <summary>
	/// This is shared by all items and counts down only in the Update of the selected one.
	/// </summary>
	protected static float cooldownTimer;
	/// <summary>
	/// Indexed by controller slot, 0 to 8.
	/// </summary>
	protected bool[] whoCanActivate = new bool[9];
	protected LocalizedText galleryInstructionsText;
	/// <summary>
	/// Holds the controller count from the previous frame. Input is skipped on any frame where the
	/// count has changed.
	/// </summary>
	int connectedControllers = 0;


	void Start ()
	{
		myRenderer = GetComponent<Renderer> ();
		animator = GetComponent<Animator> ();
		// Hidden until startDelay runs out in Update.
		if (startDelay > 0)
		{
			myRenderer.enabled = false;
			if(animator)
			{
				animator.enabled = false;
			}
		}
		gameManager = GameManager.instance;
		for(int a = 0; a < 9; a++)
		{
			whoCanActivate[a] = limitedPlayers;
		}

		// Select writes to this text under the same length test, so the object named
		// InstructionsText must exist whenever instructions are set.
		if (galleryInstructions.Length > 1) galleryInstructionsText = GameObject.Find("InstructionsText").GetComponent<LocalizedText>();

		// Hook for subclasses, called after the references above are set.
		AtStart ();
	}

	void OnLevelWasLoaded()
	{
		// Re-arms TransitionFunction in the newly loaded scene.
		triggered = false;
	}

	public void UnTrigger()
	{
		triggered = false;
		transitionStart = false;
	}

	void Update ()
	{
		if (selected)
			timeSelected += Time.deltaTime;
		else
			timeSelected = 0;
		if (galleryTime > 0)
		{
			galleryTime -= Time.deltaTime;
			if (galleryTime <= 0)
			{
				AnimaticEnd();
				galleryTime = 0;
			}
		}
		// For example, with restartGameAfter 30, the call happens once timeSelected passes 30.
		if (restartGameAfter > 0 && restartGameAfter < timeSelected)
		{
			gameManager.BackToLogo();
			transitionStart = true;
		}
		// activated clears itself after 1 s, which lets the item be activated again.
		if (activated) {
			activatedTime += Time.deltaTime;
			if (activatedTime > 1)
			{
				activated = false;
				triggered = false;
			}
		}
		else
			activatedTime = 0;
		if (selected && playWhileSelected)
		{
			if (!playWhileSelected.isPlaying)
				playWhileSelected.Play();
			playWhileSelected.volume = isPlayingVoices ? SoundManager.playerVol : SoundManager.sfxVol;
		}
		else if (!selected && playWhileSelected && playWhileSelected.isPlaying)
			playWhileSelected.Stop();
		// Glides toward the target at 1000 × cameraSpeedMultiplier units per second, and stops
		// when the position equals the target exactly. Manual panning sets movingCameraActivated,
		// which halts the glide.
		if (selected && movingCameraStart && !movingCameraActivated)
		{
			if (cameraTarget == Camera.main.transform.position)
			{
				movingCameraStart = false;
			}
			else
				Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, cameraTarget, 1000 * Time.deltaTime * cameraSpeedMultiplier);
		}
		// Jump sets alreadyMoved, which stops the rest of the frame from acting on the same input.
		alreadyMoved = false;
		// While startDelay is counting down, the input, blinking and fading below are all skipped.
		if (startDelay > 0 && selected)
		{
			startDelay -= Time.deltaTime;
			if(startDelay <= 0) 
			{
				myRenderer.enabled = true;
				if(animator)
				{
					animator.enabled = true;
				}
			}
		}
		else
		{
		if (selected && autoDelay > 0)
		{
			autoDelay -= Time.deltaTime;
		}
		else if (selected && activateAutomatically && !activated && !blocked)
		{
			activated = true;
			PreActivate();
		}
		// This may run every frame, but the triggered flag makes TransitionFunction act only once.
		if(transitionStart)
		{
			TransitionFunction();
		}
		if (triggered)
		{
			loadDelay -= Time.deltaTime;
		}
		// The 0.1 s grace keeps the press that selected this item from being read by it as well.
		if (selected && timeSelected > 0.1f)
		{
			if(!onlyByMaster ||  PhotonNetwork.isMasterClient)
			{
				if(connectedControllers == InputParser.ControllerCount())
				{
					if (cooldownTimer > 0)
					{
						cooldownTimer -= Time.deltaTime;
					}
					bool advancing = false, movingRight = false, movingLeft = false, movingUp = false, movingDown = false, 
					starting = false, escaping = false, touching = false;
					// Each input is true if any allowed slot reports it.
					for(int i = 0; i < 9; i++)
					{
						if(!limitedPlayers || whoCanActivate[i])
						{
							if (InputParser.GetMenuNextDown(i)) advancing = true;
							if (InputParser.GetMenuBackDown(i)) escaping = true;
							if (InputParser.GetStartDown(i)) starting = true;
							if (InputParser.GetHorizontal(i) < -.5f) movingLeft = true;
							if (InputParser.GetHorizontal(i) > .5f) movingRight = true;
							if (InputParser.GetVertical(i) < -.5f) movingDown = true;
							if (InputParser.GetVertical(i) > .5f) movingUp = true;
						}
					}
					RaycastHit hit;
					// Only a touch whose ray, cast along +z from the touch point, hits this
					// object's own collider counts.
					if (InputParser.GetTouching() && GetComponent<Collider>() != null)
						if (Physics.Raycast(InputParser.GetTouchPos(), Vector3.forward, out hit))
							if (hit.collider.gameObject == gameObject)
							touching = true;
					// Releasing a direction clears its hold timer. If the axis had been past 0.5
					// toward a direction that has a target, the cooldown is set to normalCooldown,
					// so a quick re-press waits 0.1 s.
					if (movingRight == false || alreadyMoved)
					{
						timePressingRight = 0;
						firstRight = false;
						if (right != null)
							if (previousHorizontal > .5f)
								cooldownTimer = normalCooldown;
					}
					if (movingLeft == false || alreadyMoved)
					{
						timePressingLeft = 0;
						firstLeft = false;
						if (left != null)
							if (previousHorizontal < -.5f)
								cooldownTimer = normalCooldown;
					}
					if (movingUp == false || alreadyMoved)
					{
						timePressingUp = 0;
						firstUp = false;
						if (up != null)
							if (previousVertical > .5f)
								cooldownTimer = normalCooldown;
					}
					if (movingDown == false || alreadyMoved)
					{
						timePressingDown = 0;
						firstDown = false;
						if (down != null)
							if (previousVertical < -.5f)
								cooldownTimer = normalCooldown;
					}
					// Only one input acts per frame, in this order: right, left, up, down, back,
					// gallery, then start, activate and next. For example, holding right jumps at
					// once, and after 0.75 s it jumps again every 0.1 s.
					if (movingRight == true && !alreadyMoved)
					{
						RightHold ();
						timePressingRight += Time.deltaTime;
						if (cooldownTimer <= 0 && firstRight == false && !dontAccountForPress)
						{
							Jump (right, directions.right);
							firstRight = true;
							Right ();
						}
						if (cooldownTimer <= 0 && timePressingRight > pressedLongEnough)
						{
							cooldownTimer = fastCooldown;
							Jump (right, directions.right);
						}
					}
					else if (movingLeft == true && !alreadyMoved)
					{
						LeftHold ();
						timePressingLeft += Time.deltaTime;
						if (cooldownTimer <= 0 && firstLeft == false && !dontAccountForPress)
						{
							Jump (left, directions.left);
							firstLeft = true;
							Left ();
						}
						if (cooldownTimer <= 0 && timePressingLeft > pressedLongEnough)
						{
							cooldownTimer = fastCooldown;
							Jump (left, directions.left);
						}
					}
					else if (movingUp == true && !alreadyMoved)
					{
						UpHold ();
						timePressingUp += Time.deltaTime;
						if (cooldownTimer <= 0 && firstUp == false && !dontAccountForPress)
						{
							Jump (up, directions.up);
							firstUp = true;
							Up ();
						}
						if (cooldownTimer <= 0 && timePressingUp > pressedLongEnough)
						{
							cooldownTimer = fastCooldown;
							Jump (up, directions.up);
						}
					}
					else if (movingDown == true && !alreadyMoved)
					{
						DownHold ();
						timePressingDown += Time.deltaTime;
						if (cooldownTimer <= 0 && firstDown == false && !dontAccountForPress)
						{
							Jump (down, directions.down);
							firstDown = true;
							Down ();
						}
						if (cooldownTimer <= 0 && timePressingDown > pressedLongEnough)
						{
							cooldownTimer = fastCooldown;
							Jump (down, directions.down);
						}
					}
					else if (cooldownTimer <= 0f && InputParser.GetMenuBackDown() && back != null && !NetworkManager.instance)
					{
						Jump (back, directions.back);
					}
					else if (gameObject.GetComponent<MenuObjectGallery>() && cooldownTimer <= 0 && (advancing || starting || escaping))
					{
						if (escaping)
							Back();
						else
							Next();
					}
					else
					{
						// An empty galleryItem skips the unlock check. Otherwise the item must be
						// unlocked before start or next can jump.
						if (cooldownTimer <= 0f && InputParser.GetStartDown() && start != null){
							if(galleryItem == "" || UnlockTracker.GetUnlocked(galleryItem)){
								if(InputParser.ControllerCount() < 2 && startIfOnlyOneController != null)
									Jump(startIfOnlyOneController, directions.forward);
								else Jump(start, directions.forward);
							}
						}
						// && binds tighter than ||, so the colourmaster condition applies only to
						// the touchscreen case.
						if (activateWithMenuNext && advancing || activateWithMenuBack && escaping || activateWithStart && starting || activateWithTouchscreen && touching && (!activateInColourmasterOnly || gameManager.IsItCMaster()))
						{
							if (cooldownTimer <= 0f && (!activated && !blocked))
							{
								SoundManager.Play("GUI/MenuSelect", false, 1f, true);
								activated = true;
								PreActivate();
							}
						}
						
						if (cooldownTimer <= 0f && InputParser.GetMenuNextDown() && next != null){
							if(galleryItem == "" || UnlockTracker.GetUnlocked(galleryItem)){ //Unlockeds marked with "" bypass the search
								// Wipes achievements, saved data, stats and the challenge statics
								// before the jump to next.
								if (dELETESAVEDATA)
								{
									GameManager.instance.GetComponent<AchievementViewer>().ClearAll();
									SaveManager.ClearData();
									StatTracker.ResetStats();
									ChallengeMenu.ClearStatics();
								}
								
								if(InputParser.ControllerCount() < 2 && nextIfOnlyOneController != null)
									Jump(nextIfOnlyOneController, directions.forward);
								else Jump(next, directions.forward);
							}
						}
					}
					// These come from the overloads that take no slot, unlike the per-slot reads
					// above.
					previousHorizontal = InputParser.GetHorizontal();
					previousVertical = InputParser.GetVertical ();
					// Resetting timeSelected stops this from firing again on the next frame.
					if (timeSelected > XSeconds && afterXSeconds != null)
					{
						timeSelected = 0;
						Jump (afterXSeconds, directions.forward);
					}
					// Pans 0.5 units per frame within the limits, only when the two limits differ.
					if (!movingCameraStart)
					{
						if (movingLeft)
							if (cameraMoveLeftLimit - cameraMoveRightLimit !=0)
								if (Camera.main.transform.position.x > cameraMoveLeftLimit)
								{
									movingCameraActivated = true;
									Camera.main.transform.position += Vector3.left * .5f;
								}
						if (movingRight)
							if (cameraMoveLeftLimit - cameraMoveRightLimit !=0)
								if (Camera.main.transform.position.x < cameraMoveRightLimit)
								{
									movingCameraActivated = true;
									Camera.main.transform.position += Vector3.right * .5f;
								}
					}
				}
			}
		}
		// Updated after the input section, so the comparison above sees last frame's count.
		connectedControllers = InputParser.ControllerCount();
		if (blinking)
		{
			if (blinkTimer <= 0)
			{
				myRenderer.enabled = !myRenderer.enabled;
				blinkTimer = myRenderer.enabled ? 1.0f : 0.5f;
			}
			else
				blinkTimer -= Time.deltaTime;
		}
		// Alpha changes by 1 per second, and fading flips direction when it reaches 0 or 1.
		if (fadingInAndOut && fading && GetComponent<TextMesh>() != null)
		{
			//Fade out
			GetComponent<TextMesh>().color -= new Color(0,0,0,Time.deltaTime);
			if(GetComponent<TextMesh>().color.a <= 0)
			{
				fading = false;
			}
		}
		if (fadingInAndOut && !fading && GetComponent<TextMesh>() != null)
		{
			//Fade in
			GetComponent<TextMesh>().color += new Color(0,0,0,Time.deltaTime);
			if(GetComponent<TextMesh>().color.a >= 1)
			{
				fading = true;
			}
		}
		if (fadingInAndOut && fading && GetComponent<SpriteRenderer>() != null)
		{
			//Fade out
			GetComponent<SpriteRenderer>().color -= new Color(0,0,0,Time.deltaTime);
			if(GetComponent<SpriteRenderer>().color.a <= 0)
			{
				fading = false;
			}
		}
		if (fadingInAndOut && !fading && GetComponent<SpriteRenderer>() != null)
		{
			//Fade in
			GetComponent<SpriteRenderer>().color += new Color(0,0,0,Time.deltaTime);
			if(GetComponent<SpriteRenderer>().color.a >= 1)
			{
				fading = true;
			}
		}
		}
	}
	/// <summary>
	/// Moves the selection to jumpTo. The steps are: apply setLanguage, deselect this item, Select
	/// the target with this item as caller, play the sound for the direction, then call OnDeselect.
	/// </summary>
	public void Jump (GameObject jumpTo, directions direction)
	{
		GameObject leJump = jumpTo;
		if (toThisInstedIfJapan != null && GameManager.instance.forceStartLanguage == Language.Japanese)
					leJump = toThisInstedIfJapan;
		if (leJump != null)
		{
			// Nothing happens if the target has no MenuObject or a transition has started.
			if (leJump.GetComponent<MenuObject>() && !transitionStart)
			{
				// For example, a target needing 3 controllers is refused while only 2 are
				// connected.
				if (leJump.GetComponent<MenuObject>().withAmountOfControllers < 2 || InputParser.ControllerCount() >= leJump.GetComponent<MenuObject>().withAmountOfControllers)
				{
					if (setLanguage != Language.none)
						LocalizationDictionary.ChangeLanguage(setLanguage);
					alreadyMoved = true;
					selected = false;
					leJump.GetComponent<MenuObject>().Select(this);

					switch (direction)
					{
					case directions.forward:
						SoundManager.Play("GUI/MenuSelect", false, 1f, false);
						break;
					case directions.up:
						SoundManager.PlayMenuScroll(3);
						break;
					case directions.down:
						SoundManager.PlayMenuScroll(0);
						break;
					case directions.left:
						SoundManager.PlayMenuScroll(2);
						break;
					case directions.right:
						SoundManager.PlayMenuScroll(1);
						break;
					case directions.back:
						SoundManager.Play("GUI/MenuDeselect", false, 1f, false);
						break;
					default:
						break;
					}
					
					OnDeselect();
				}
			}
		}
	}
	/// <summary>
	/// Resets activated and timeSelected. A cameraPos of zero means the item asks for no camera
	/// glide, and OnSelect runs only when a caller is given.
	/// </summary>
	public void Select(MenuObject caller = null)
	{
		selected = true;
		activated = false;
		timeSelected = 0;
		if(cameraPos != Vector3.zero)
		{
			movingCameraStart = true;
			movingCameraActivated = false;
			cameraTarget = cameraPos;		
		}
		if (caller)
			OnSelect(caller);
		if (galleryInstructions.Length > 1) galleryInstructionsText.Write(galleryInstructions, false, Language.none);
	}
	public void AllowToActivate(int who, bool allow)
	{
		// who is a controller slot from 0 to 8.
		whoCanActivate[who] = allow;
	}
	public void ActivateByForce()
	{
		PreActivate();
	}
	/// <summary>
	/// Creates the level transition at most once per trigger. Items with a MenuObjectNetwork
	/// instantiate the transition prefab and set its fields directly, and all others ask the
	/// GameManager to create it.
	/// </summary>
	protected void TransitionFunction(int nextLevel = -1)
	{
		if (!triggered)
		{
			triggered = true;
			if(GetComponent<MenuObjectNetwork>())
			{
				transitionStart = false;
				GameObject leTransitionObject = (GameObject)Instantiate(transition, Vector3.right * -100, Quaternion.identity);
				LevelTransition leTransition = (LevelTransition)leTransitionObject.GetComponentInChildren(typeof(LevelTransition));
				if (nextLevel != -1)
					leTransition.nextLevel = nextLevel;
				leTransition.playerNumber = -7;
				leTransition.remoteCall = true;
			}
			else
			{
				gameManager.CreateTransition(GetComponent<MenuObjectRunbow>() && GetComponent<MenuObjectRunbow>().hasGMP ? -3 : -7, nextLevel, string.Empty, true, 0d);
			}
		}
	}
	/// <summary>
	/// Without checkAllowOnline, or with parental control off, this activates directly. With it on,
	/// the item activates only if the query succeeds and allows online play. A refusal shows an
	/// error, and a failed query does nothing.
	/// </summary>
	protected void PreActivate()
	{
		if(checkAllowOnline)
		{
			bool isParental = false;

			isParental = WiiUAccountSystemPlugin.IsParentalControlCheckEnabled();

			if(isParental)
			{
				bool isOnlineResult = false;
				bool isAllowOnline = WiiUAccountSystemPlugin.IsOnlineInteractionInGamesAllowed(WiiUAccountSystemPlugin.GetCurrentAccountSlotNumber(), ref isOnlineResult);
				if(isOnlineResult)
				{
					if(isAllowOnline)
					{
						Debug.Log("Online Allowed!");
						Activate();
					}
					else
					{
						//エラーが発生しました。
						WiiUErrorViewer.Invoke(new WiiUErrorViewerArg{ errorType = WiiUErrorViewerArg.ErrorType.ParentalControlSystemErrorCode, errorCode = 1990502 } );
					}
				}
			}
			else
			{
				Activate();
			}
		}
		else
		{
			Activate();
		}
	}
	/// <summary>
	/// These hooks are empty here, and subclasses override the ones they need.
	/// </summary>
	protected virtual void Activate ()
	{

	}
	protected virtual void OnSelect (MenuObject caller)
	{

	}
	protected virtual void OnDeselect ()
	{

	}
	protected virtual void Left ()
	{

	}
	protected virtual void LeftHold ()
	{

	}
	protected virtual void Right ()
	{
	}
	protected virtual void RightHold ()
	{
	}
	protected virtual void Up ()
	{
		
	}
	protected virtual void UpHold ()
	{
		
	}
	protected virtual void Down ()
	{
		
	}
	protected virtual void DownHold ()
	{
		
	}
	protected virtual void Next ()
	{
		
	}
	protected virtual void Back ()
	{
	}
	protected virtual void AnimaticEnd ()
	{
		
	}
	protected virtual void AtStart ()
	{
		
	}

}
