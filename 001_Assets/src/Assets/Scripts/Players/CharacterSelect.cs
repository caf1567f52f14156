/*
 * Runs one player slot's character select panel as a per-frame state machine. The slot moves from
 * inactive through a controller animation into characterSelect, colourSelect and costumeSelect,
 * and from any of those to ready. Input from the slot's controller only acts when this client owns
 * the slot, which CheckOwnership decides. Colour and costume changes go by RPC to the
 * CostumesManager on the master client, and waitingForACostume blocks further changes until
 * AppearanceApproved arrives. Update compares last frame's colour and costume with the current
 * ones to redress the sprite and refresh the name label. OnPhotonSerializeView streams state,
 * colour and costume so that clients which don't own the slot mirror it.
 */
using UnityEngine;

/// <summary>
/// Character select state machine, used to select characters. Hosted by the PlayerN object.
/// </summary>
public class CharacterSelect : MonoBehaviour
{
    public TextMesh nameText;
    /// <summary>
    /// playerNum is the slot index; currentCostume indexes costumesManager.costumes, where indices
    /// 0 and 1 act as the base hue and val costumes in the selection logic below.
    /// </summary>
    public int playerNum, currentCostume;
    /// <summary>
    /// A value of -1 means the slot holds no colour; the ready and back inputs are ignored while it
    /// is -1.
    /// </summary>
    public int currentColour = -1;
    /// <summary>
    /// Both are written only when a costume change starts from base index 0 or 1.
    /// </summary>
    public int savedColour, savedCostume;
    /// <summary>
    /// countdownTime is the input cooldown after most actions, and controllerAnimationTime is the
    /// length of the controller state; both are doubled online by SetCooldown.
    /// </summary>
    public float countdownTime, controllerAnimationTime;
    public CharacterSelectStates state;

    public ControllerAppearance[] controllerAppearance;

    public GameObject animatedController;

    public GameObject readySign;

    /// <summary>
    /// True when this client controls the slot, as set by CheckOwnership; every input branch in
    /// Update requires it.
    /// </summary>
    public bool owned;

    public PhotonView photonView;

    /// <summary>
    /// Whichever of hueSprite or valSprite SwitchSprite last enabled; it stays null until
    /// SwitchSprite first runs.
    /// </summary>
    private MeshRenderer currentSprite;
    private MeshRenderer hueSprite, valSprite;
    private CostumesManager costumesManager;
    private PhotonView costumesManagerPhotonView;
    private GameManager gameManager;

    /// <summary>
    /// Counts down each frame and is clamped to exactly 0, because the input checks compare it with
    /// == 0.
    /// </summary>
    private float cooldownTimer;

    private float stateCooldownTimer = 0.5f; // enough time for if the player holds left or right

    private float timeWithColor;

    /// <summary>
    /// Last frame's colour and costume; a difference from the current values triggers a redress and
    /// a name refresh in Update.
    /// </summary>
    private int prevColour = -1, prevCostume;
    private SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// The input index read by InputParser; it starts as playerNum and CheckOwnership may remap it.
    /// </summary>
    private int controllerNum;

    private float pressingBackTime;
    private bool changeName;

    /// <summary>
    /// Until this is set, the empty-slot timeout, joining, AppearanceApproved, UpdateState and
    /// ShowFirstTime all do nothing.
    /// </summary>
    private bool ownershipChecked;
    private float emptyTimer;

    /// <summary>
    /// Set when a colour or costume is requested from the master and cleared by AppearanceApproved;
    /// while set, the inputs that change appearance or confirm the panel are blocked, except in
    /// costumeSelect.
    /// </summary>
    private bool waitingForACostume;

    /// <summary>
    /// Copies of the last RequestColor arguments, so that AskAgain can send the same request again.
    /// </summary>
    private int rememberColour, rememberCostume;
    bool rememberBackwards, rememberCharacter;

    void Start()
    {
        // This default holds offline; online, CheckOwnership replaces it with an index local to
        // this client.
        controllerNum = playerNum;
        photonView = PhotonView.Get(this);

        // Finds the hue and val renderers by object name and hides every renderer except those on
        // TextPrefab objects, so the character sprites stay hidden until SwitchSprite or
        // ShowFirstTime shows them.
        foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>())
        {
            if (renderer.gameObject.name == "SpriteVal")
                valSprite = renderer;
            else if (renderer.gameObject.name == "SpriteHue")
                hueSprite = renderer;
            
            renderer.enabled = false;
            if (renderer.gameObject.name.StartsWith("TextPrefab"))
                renderer.enabled = true;
            if (renderer.GetComponent<SkeletonAnimation>())
                renderer.GetComponent<SkeletonAnimation>().enabled = false;
        }

        costumesManager = GameManager.instance.GetComponent<CostumesManager>();
        costumesManagerPhotonView = PhotonView.Get(costumesManager);
        gameManager = GameManager.instance;

        // update states to start here
        currentColour = playerNum;

        // When returning from a game in which this slot played, the saved colour and costume are
        // restored and the panel skips straight to characterSelect, already dressed.
        if (gameManager.DidWeComeBackInMenus() && costumesManager.GetPlayingLastTime(playerNum))
        {
            currentColour = costumesManager.GetColorNum(playerNum);
            currentCostume = costumesManager.GetCostumeNum(playerNum);
            state = CharacterSelectStates.characterSelect;

            SwitchSprite(costumesManager.GetCostume(playerNum).femaleSkeleton);
            currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.GetCostume(playerNum));
        }
        else
        {
            // just in case
            if (PhotonNetwork.isMasterClient)
            {
                // SwitchSprite must run first, because currentSprite is null until it does; the
                // master then resets the slot's colour and ready flag through RPCs addressed to
                // itself.
                SwitchSprite(false);
                currentSprite.enabled = false;
                costumesManagerPhotonView.RPC("SetColor", PhotonTargets.MasterClient, playerNum, currentColour, false);
                costumesManagerPhotonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, playerNum, false);
            }
        }


        // A gamepad value of -1 is treated as 0; if this slot matches and IsItCMaster holds, the
        // slot is set ready at once through direct calls rather than RPCs, and the ready sign is
        // restyled.
        int gamepad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
        if (playerNum == gamepad && gameManager.IsItCMaster())
        {
            currentColour = playerNum;
            costumesManager.SetColor(playerNum, 9, true); // Set color to black
            costumesManager.SetReadyPlayers(playerNum, true);

            state = CharacterSelectStates.ready;

            TextMesh readySignTM = readySign.GetComponent<TextMesh>();
            readySignTM.anchor = TextAnchor.MiddleCenter;
            readySignTM.color = Color.black;
            readySignTM.fontSize = 40;
            readySign.GetComponent<LocalizedText>().Write("colourmaster is ready", false, Language.none);
            // Raises the restyled sign by 0.7 units.
            readySign.transform.position += Vector3.up * 0.7f;
        }
    }

    void Update()
    {
        // A slot with no player in game for more than 2 seconds in a row is released, its colour
        // is freed and its panel turns white.
        if (ownershipChecked && NetworkManager.instance && !NetworkManager.playersInGame[playerNum] && state != CharacterSelectStates.inactive) // if player is on character select screen but no player joins
        {
            emptyTimer += Time.deltaTime;

            if (emptyTimer > 2)
            {
                state = CharacterSelectStates.inactive;

                // Non-character costumes collapse to base index 1 or 0 according to their skeleton
                // before FreeColor is sent; for example, a val-skeleton costume at index 7 becomes
                // 1.
                if (!costumesManager.costumes[currentCostume].character) // gender swap
                    currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;

                costumesManager.FreeColor(currentColour, currentCostume, playerNum);
                SetCooldown(countdownTime);
                if (currentSprite)
                    currentSprite.enabled = false;
                currentColour = -1;
                foreach (ColoredObject clr in GetComponentsInChildren<ColoredObject>())
                    clr.GoWhite();
                waitingForACostume = false;
            }
        }
        else
        {
            // Resetting here means the 2 seconds must be continuous; any frame with a player
            // present restarts the count.
            emptyTimer = 0;

            // Decrement, then clamp at 0, so that the == 0 checks below become true on the first
            // frame after the cooldown ends.
            if (cooldownTimer > 0)
                cooldownTimer -= Time.deltaTime;

            if (cooldownTimer < 0)
                cooldownTimer = 0;

            // This timer is not clamped and can go below zero, which is why the ready checks test
            // <= 0.
            if (stateCooldownTimer > 0)
                stateCooldownTimer -= Time.deltaTime;

            timeWithColor += Time.deltaTime;

            switch (state)
            {
                case CharacterSelectStates.inactive:
                    {
                        // Both skeletons are hidden on every frame the slot is inactive.
                        hueSprite.enabled = false;
                        hueSprite.GetComponent<SkeletonAnimation>().enabled = false;
                        valSprite.enabled = false;
                        valSprite.GetComponent<SkeletonAnimation>().enabled = false;

                        bool gamepadIsPlayer1V2 = true;
                        // True when GetGamePad reports -1.
                        gamepadIsPlayer1V2 = InputParser.GetGamePad() == -1;

                        // Joining needs ownership and initialized costumes, plus a start or next
                        // press; when NetworkManager.instance exists, the slot joins without any
                        // press.
                        if (ownershipChecked && owned && costumesManager.Initialized() && (InputParser.GetStartDown(controllerNum, false) ||
                                                                   InputParser.GetMenuNextDown(controllerNum, false) || NetworkManager.instance))// make sure no one on the team is currently using the spot
                        {
                            // When a gamepad is assigned, pressing back on it this frame blocks
                            // the join.
                            if (gamepadIsPlayer1V2 || !InputParser.GetMenuBackDown(InputParser.GetGamePad(), false))
                            {
                                // The slot joins only while fewer players than getMaxPlayers are
                                // in selection.
                                if (costumesManager.InSelection() < gameManager.getMaxPlayers())
                                {
                                    state = CharacterSelectStates.controller;
                                    SoundManager.Play("GUI/MenuSelect", false, 1.0f);
                                    stateCooldownTimer = 0.5f;
                                    SetCooldown(controllerAnimationTime);
                                    // Shows the sprite locally and sends a buffered RPC, so
                                    // clients that connect later also show it.
                                    ShowFirstTime();


                                    if (PhotonNetwork.connected)
                                        photonView.RPC("ShowFirstTime", PhotonTargets.OthersBuffered);

                                    // The wait flag is set before asking for colour 0 and costume
                                    // 0, so appearance inputs stay blocked until the master
                                    // approves.
                                    waitingForACostume = true;
                                    RequestColor(0, 0, false, false);

                                    for (int i = 0; i < controllerAppearance.Length; i++)
                                        controllerAppearance[i].Initialize(InputParser.GetPlayerType(controllerNum), InputParser.GetPlayerChannel(controllerNum));

                                    foreach (SpriteRenderer sRend in animatedController.GetComponentsInChildren<SpriteRenderer>())
                                        sRend.enabled = true;
                                    animatedController.GetComponent<ControllerAppearance>().Initialize(InputParser.GetPlayerType(controllerNum), InputParser.GetPlayerChannel(controllerNum));
                                    // The animation runs until the controller state sees the
                                    // cooldown reach 0 and turns it off.
                                    animatedController.GetComponentInChildren<Animator>().SetBool("Animate", true);

                                    foreach (ColoredObject clr in GetComponentsInChildren<ColoredObject>())
                                        clr.GoColor();
                                }
                            }
                        }
                    }
                    break;
                case CharacterSelectStates.controller:
                    {
                        // Leaves the controller state only when the controllerAnimationTime
                        // cooldown set on joining has run out.
                        if (cooldownTimer == 0)
                        {
                            animatedController.GetComponentInChildren<Animator>().SetBool("Animate", false);
                            state = CharacterSelectStates.characterSelect;
                        }
                    }

                    break;
                case CharacterSelectStates.characterSelect:
                    {
                        // for the input below
                        int nextCos = currentCostume, prevCos = currentCostume;
                        bool dontGenderSwap;

                        if (owned)
                        {
                            for (int i = 0; i < controllerAppearance.Length; i++)
                                controllerAppearance[i].Initialize(InputParser.GetPlayerType(controllerNum), InputParser.GetPlayerChannel(controllerNum));

                            foreach (SpriteRenderer sRend in animatedController.GetComponentsInChildren<SpriteRenderer>())
                                sRend.enabled = false;
                        }
                            
                        // Confirming needs a held colour, both cooldowns expired and no request in
                        // flight.
                        if (owned && (InputParser.GetStartDown(controllerNum, false) ||
                            InputParser.GetMenuNextDown(controllerNum, false))) // change state to ready : to everyone
                        {
                            if (currentColour != -1 && cooldownTimer == 0 && stateCooldownTimer <= 0 && !waitingForACostume)
                            {
                                CharacterReady();
                            }
                        }

                        // Backing out to inactive is only possible offline, that is, when there is
                        // no NetworkManager.instance.
                        if (owned && !NetworkManager.instance && InputParser.GetMenuBackDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0) // change state to inactive : to everyone
                        {
                            SoundManager.PlayMenuScroll(3);
                            state = CharacterSelectStates.inactive;

                            if (!costumesManager.costumes[currentCostume].character) // gender swap
                                currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;

                            costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum);
                            SetCooldown(countdownTime);
                            currentSprite.enabled = false;
                            currentColour = -1;
                            foreach (ColoredObject clr in GetComponentsInChildren<ColoredObject>())
                                clr.GoWhite();
                        }

                        // Moving right: hue (0) always swaps to its val counterpart; val (1) swaps
                        // back to hue when no characters are unlocked and otherwise goes to index
                        // 2; a character at index k goes to k+1, and the last index wraps to 0.
                        if (owned && InputParser.GetHorizontal(controllerNum, false) > 0.5f && cooldownTimer == 0 && !waitingForACostume) // change costume : to everyone
                        {
                            SoundManager.PlayMenuScroll(1);

                            if (!costumesManager.costumes[currentCostume].character) // gender swap
                                nextCos = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;

                            if (nextCos < 2)
                            {
                                savedColour = currentColour;
                                savedCostume = currentCostume;
                            }

                            // if we're on the spas or the cya, gender swap
                            if (nextCos == 1 && !costumesManager.GetAnyCharactersUnlocked() || nextCos == 0)
                            {
                                nextCos = costumesManager.GetGenderSwapCostume(currentCostume);
                                dontGenderSwap = false;
                            }
                            else // otherwise, increment costume
                            {
                                nextCos = nextCos == costumesManager.costumes.Length - 1 ? 0 : nextCos + 1;
                                dontGenderSwap = true;
                            }

                            waitingForACostume = true;
                            // Frees the old pair before requesting the new one; the request keeps
                            // the current colour and passes dontGenderSwap as its character
                            // argument.
                            costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, prevCos, playerNum);
                            RequestColor(currentColour, nextCos, false, dontGenderSwap);
                            SetCooldown(countdownTime);
                        }

                        // Moving left mirrors the right move: val (1) always swaps to hue; hue (0)
                        // swaps to val when nothing is unlocked and otherwise wraps to the last
                        // index; a character at index k goes to k-1, so index 2 returns to val.
                        if (owned && InputParser.GetHorizontal(controllerNum, false) < -0.5f && cooldownTimer == 0 && !waitingForACostume) // change costume : to everyone
                        {
                            SoundManager.PlayMenuScroll(2);

                            if (!costumesManager.costumes[currentCostume].character) // gender swap
                                nextCos = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;

                            if (nextCos < 2)
                            {
                                savedColour = currentColour;
                                savedCostume = currentCostume;
                            }

                            // if we're on the val or the cya, gender swap
                            if (nextCos == 1 || (nextCos == 0 && !costumesManager.GetAnyCharactersUnlocked()))
                            {
                                nextCos = costumesManager.GetGenderSwapCostume(currentCostume);
                                dontGenderSwap = false;
                            }
                            else // otherwise, decrement costume
                            {
                                nextCos = nextCos == 0 ? costumesManager.costumes.Length - 1 : nextCos - 1;
                                dontGenderSwap = true;
                            }
									
                            waitingForACostume = true;
                            costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, prevCos, playerNum);
                            RequestColor(currentColour, nextCos, true, dontGenderSwap);
                            SetCooldown(countdownTime);
                        }

                        // Pushing down opens colourSelect only for non-character costumes that
                        // hold a colour.
                        if (owned && InputParser.GetVertical(controllerNum, false) < -0.5f &&
                            currentColour != -1 && cooldownTimer == 0 && !costumesManager.costumes[currentCostume].character && !waitingForACostume) // change state to colourSelect : to everyone
                        {
                            SoundManager.PlayMenuScroll(0);
                            state = CharacterSelectStates.colourSelect;
                            SetCooldown(countdownTime);
                        }
                    }
                    break;

                case CharacterSelectStates.colourSelect:
                    {
                        int nextColor = -1;

                        if (owned && (InputParser.GetStartDown(controllerNum, false) ||
                            InputParser.GetMenuNextDown(controllerNum, false))) // change state to ready : to everyone
                        {
                            if (currentColour != -1 && cooldownTimer == 0 && stateCooldownTimer <= 0 && !waitingForACostume)
                            {
                                CharacterReady();
                            }
                        }

                        if (owned && !NetworkManager.instance && InputParser.GetMenuBackDown(controllerNum, false) &&
                            currentColour != -1 && cooldownTimer == 0) // change state to inactive : to everyone
                        {
                            SoundManager.Play("GUI/MenuDeselect", false, 1.0f);
                            state = CharacterSelectStates.inactive;
                            // Unlike the other back branches, this one collapses to the base index
                            // without checking the character flag.
                            currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                            costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum);
                            SetCooldown(countdownTime);
                            currentSprite.enabled = false;
                            currentColour = -1;
                            foreach (ColoredObject clr in GetComponentsInChildren<ColoredObject>())
                                clr.GoWhite();
                        }

                        if (owned && InputParser.GetHorizontal(controllerNum, false) > 0.5f && cooldownTimer == 0 && !waitingForACostume) // change status : to everyone
                        {
                            SoundManager.PlayMenuScroll(1);

                            // Colour indices wrap within 0 to 8: right from 8 gives 0, and left
                            // from 0 gives 8.
                            nextColor = currentColour == 8 ? 0 : currentColour + 1;
                            // FreeColor receives the base index for the current skeleton, while
                            // RequestColor receives the full currentCostume.
                            int cos = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                            waitingForACostume = true;
                            costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, cos, playerNum);
                            RequestColor(nextColor, currentCostume, false, false);
                            SetCooldown(countdownTime);
                        }

                        if (owned && InputParser.GetHorizontal(controllerNum, false) < -0.5f && cooldownTimer == 0 && !waitingForACostume) // change status : to everyone
                        {
                            SoundManager.PlayMenuScroll(2);

                            nextColor = currentColour == 0 ? 8 : currentColour - 1;
                            int cos = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;
                            waitingForACostume = true;
                            costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, cos, playerNum);
                            RequestColor(nextColor, currentCostume, true, false);
                            SetCooldown(countdownTime);
                        }

                        // Up returns to characterSelect and down opens costumeSelect; both need a
                        // held colour and no request in flight.
                        if (owned && InputParser.GetVertical(controllerNum, false) > 0.5f && currentColour != -1
                            && cooldownTimer == 0 && !waitingForACostume) // change state to characterSelect : to everyone
                        {
                            SoundManager.PlayMenuScroll(3);
                            state = CharacterSelectStates.characterSelect;
                            SetCooldown(countdownTime);
                        }

                        if (owned && InputParser.GetVertical(controllerNum, false) < -0.5f && currentColour != -1 && cooldownTimer == 0 && !waitingForACostume) // change state to costumeSelect : to everyone
                        {
                            SoundManager.PlayMenuScroll(0);
                            state = CharacterSelectStates.costumeSelect;
                            SetCooldown(countdownTime);
                        }
                    }
                    break;

                // In costumeSelect, left and right cycle costumes only on this client through
                // NextCostume and PrevCostume; the master learns the result when CharacterReady
                // sends SetAppearance.
                case CharacterSelectStates.costumeSelect:
                    {
                        if (owned && (InputParser.GetStartDown(controllerNum, false) ||
                            InputParser.GetMenuNextDown(controllerNum, false))) // change state to ready : to everyone
                        {
                            if (currentColour != -1 && cooldownTimer == 0 && stateCooldownTimer <= 0)
                            {
                                CharacterReady();
                            }
                        }

                        if (owned && !NetworkManager.instance && InputParser.GetMenuBackDown(controllerNum, false) &&
                            currentColour != -1 && cooldownTimer == 0) // change state to inactive : to everyone
                        {
                            SoundManager.PlayMenuScroll(0);
                            state = CharacterSelectStates.inactive;

                            if (!costumesManager.costumes[currentCostume].character) // gender swap
                                currentCostume = costumesManager.costumes[currentCostume].femaleSkeleton ? 1 : 0;

                            costumesManagerPhotonView.RPC("FreeColor", PhotonTargets.MasterClient, currentColour, currentCostume, playerNum);
                            SetCooldown(countdownTime);
                            currentSprite.enabled = false;
                            currentColour = -1;
                            foreach (ColoredObject clr in GetComponentsInChildren<ColoredObject>())
                                clr.GoWhite();
                        }

                        if (owned && InputParser.GetHorizontal(controllerNum, false) > 0.5f && cooldownTimer == 0) // change costume : to everyone
                        {
                            SoundManager.PlayMenuScroll(1);
                            NextCostume();
                            SetCooldown(countdownTime);
                        }

                        if (owned && InputParser.GetHorizontal(controllerNum, false) < -0.5f && cooldownTimer == 0) // change costume : to everyone
                        {
                            SoundManager.PlayMenuScroll(2);
                            PrevCostume();
                            SetCooldown(countdownTime);
                        }

                        // Up returns to colourSelect.
                        if (owned && InputParser.GetVertical(controllerNum, false) > 0.5 && currentColour != -1 &&
                            cooldownTimer == 0) // change state to colourSelect : to everyone
                        {
                            SoundManager.PlayMenuScroll(3);
                            state = CharacterSelectStates.colourSelect;
                            SetCooldown(countdownTime);
                        }
                    }
                    break;

                case CharacterSelectStates.ready:
                    {
                        // The sprite stays hidden on every frame the slot is ready; BackApproved
                        // shows it again.
                        if (currentSprite)
                            currentSprite.enabled = false;
                        int gamepad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
                        // The slot preset ready in Start, whose playerNum matches the gamepad
                        // while IsItCMaster holds, ignores back; other slots either call IWantOut
                        // or send RequestBack to the master.
                        if (owned && InputParser.GetMenuBackDown(controllerNum, false) && currentColour != -1 && cooldownTimer == 0) // change state to characterSelect : to everyone, must hold to ensure wasn't intentionally placed
                        {
                            if (playerNum != gamepad || !gameManager.IsItCMaster())
                            {
                                if (gameManager.IsItCMaster() && playerNum == InputParser.GetGamePad())
                                {
                                    costumesManager.IWantOut();
                                    
                                }
                                else
                                    costumesManagerPhotonView.RPC("RequestBack", PhotonTargets.MasterClient, playerNum);
                            }
                        }
                    }
                    break;
            }

            // On a costume change, on is true only when both costumes are non-character and share
            // a skeleton; DressUpAll receives that flag.
            if (prevCostume != currentCostume)
            {
                bool on = !costumesManager.costumes[prevCostume].character && !costumesManager.costumes[currentCostume].character &&
                    costumesManager.costumes[prevCostume].femaleSkeleton == costumesManager.costumes[currentCostume].femaleSkeleton;
                SwitchSprite(costumesManager.costumes[currentCostume].femaleSkeleton);
                currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], on);
            }

            // Online, the label shows the network player name on every frame, after stripping
            // unknown characters and choosing Japanese or English from its content.
            if (NetworkManager.instance)
            {
                string name = NetworkManager.playerNames[playerNum];
                bool isItJapanese = LocalizationDictionary.IsJapanese(name);
                LocalizationDictionary.RemoveUnknownCharacters(ref name, isItJapanese);
                Language characterLanguage = isItJapanese ? Language.Japanese : Language.English;
                nameText.GetComponent<LocalizedText>().Write(name, false, characterLanguage);
            }
            else if (changeName)
            {
                // Offline, the label is rebuilt only after a colour or costume change: characters
                // use their costume name, and other costumes use the colour name plus " val" or "
                // hue".
                changeName = false;
                Costume cos = costumesManager.costumes[currentCostume];
                string name = string.Empty;
                if (cos.character)
                {
                    name = cos.name;
                }
                else if (cos.femaleSkeleton)
                {
                    name = costumesManager.GetColorName(playerNum) + " val";
                }
                else
                {
                    name = costumesManager.GetColorName(playerNum) + " hue";
                }

                // This one name is shortened to "satura" before display.
                if (name == "space queen satura")
                    name = "satura";

                nameText.gameObject.GetComponent<LocalizedText>().Write(name);
            }


            // The skeleton takes the slot colour, except for the costume coded "CLON", which is
            // reset to white (1, 1, 1, 1).
            Color c = costumesManager.GetColor(playerNum);
            if (skeletonAnimation != null && costumesManager.costumes[currentCostume].code != "CLON")
            {
                skeletonAnimation.skeleton.R = c.r;
                skeletonAnimation.skeleton.G = c.g;
                skeletonAnimation.skeleton.B = c.b;
                skeletonAnimation.skeleton.A = c.a;
            }
            else if (skeletonAnimation != null)
            {
                skeletonAnimation.skeleton.R = 1;
                skeletonAnimation.skeleton.G = 1;
                skeletonAnimation.skeleton.B = 1;
                skeletonAnimation.skeleton.A = 1;
            }

            // The comparison must come before the snapshot below, and the redress above reads the
            // old prevCostume, so these lines stay at the end of Update.
            if (prevColour != currentColour || prevCostume != currentCostume)
                changeName = true;

            prevColour = currentColour;
            prevCostume = currentCostume;
        }
    }

    public void CheckOwnership()
    {
        // The slot is owned when it is listed in slotsIControl or when Photon runs in offline
        // mode.
        owned = NetworkManager.slotsIControl[playerNum] || PhotonNetwork.offlineMode;
        if (owned && NetworkManager.instance)
        {
            if (!photonView)
            {
                photonView = PhotonView.Get(this);
            }
            // Takes over the PhotonView, so this client's serialized stream is the one that others
            // read for the slot.
            if (photonView.ownerId != NetworkManager.instance.getID())
            {
                photonView.TransferOwnership(NetworkManager.instance.getID());
            }

            // controllerNum becomes the number of controlled slots below this one; for example,
            // slotsIControl [false, true, true] with playerNum 2 gives 1.
            int netID = 0;
            for (int i = 0; i < playerNum; i++)
                if (NetworkManager.slotsIControl[i])
                    netID++;
            controllerNum = netID;
        }
        // Set even when not owned, so remote updates and RPCs start to apply.
        ownershipChecked = true;
    }

    public void CharacterReady()
    {
        // Sends the appearance, meaning the costume code and skeleton, to the master before
        // setting the ready flag.
        state = CharacterSelectStates.ready;
		PlayReadySound(costumesManager.costumes[currentCostume].femaleSkeleton, costumesManager.GetCharacterCode(playerNum));
        SetCooldown(countdownTime);
        costumesManagerPhotonView.RPC("SetAppearance", PhotonTargets.MasterClient, playerNum,
            costumesManager.costumes[currentCostume].code, costumesManager.costumes[currentCostume].femaleSkeleton);
        costumesManagerPhotonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, playerNum, true);
    }

    [RPC]
    public void BackApproved()
    {
        // Only the owner acts: it shows the sprite hidden during ready, returns to characterSelect
        // and clears its ready flag on the master.
        if (owned)
        {
            SoundManager.Play("GUI/MenuDeselect", false, 1.0f);
            currentSprite.enabled = true;
            state = CharacterSelectStates.characterSelect;
            SetCooldown(countdownTime);
            costumesManagerPhotonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, playerNum, false);
        }
    }

    [RPC]
    public void AppearanceApproved(int newColour, int newCostume)
    {
        // Ignored until the manager exists and ownership has been checked.
        if (costumesManager && ownershipChecked)
        {
            waitingForACostume = false;

			// on has to be computed before currentCostume is overwritten on the next line.
			bool on = (!costumesManager.costumes[currentCostume].character && !costumesManager.costumes[newCostume].character); // currentCostume belongs to the sender, the other two belong to this client
            currentColour = newColour;
            currentCostume = newCostume;
            SwitchSprite(costumesManager.costumes[newCostume].femaleSkeleton);
            currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[newCostume], on);
			
			// Tints the skeleton the same way Update does, with the same exception for "CLON".
			Color c = costumesManager.GetColor(playerNum);
			if (costumesManager.costumes[currentCostume].code != "CLON")
			{
				skeletonAnimation.skeleton.R = c.r;
				skeletonAnimation.skeleton.G = c.g;
				skeletonAnimation.skeleton.B = c.b;
				skeletonAnimation.skeleton.A = c.a;
			}
			else
			{
				skeletonAnimation.skeleton.R = 1;
				skeletonAnimation.skeleton.G = 1;
				skeletonAnimation.skeleton.B = 1;
				skeletonAnimation.skeleton.A = 1;
			}

            foreach(ColoredObject co in GetComponentsInChildren<ColoredObject>())
            {
                co.GoColor();
            }
        }
    }

    [RPC]
    public void UpdateState(int newState)
    {
        // Remote clients adopt any state except inactive, so an incoming state cannot make a
        // remote panel inactive through this call.
        if (ownershipChecked && !owned && newState != (int)CharacterSelectStates.inactive) // this may be a hack but I'm using localstate = inactive as a default value
            state = (CharacterSelectStates)newState;
    }

    [RPC]
    void ShowFirstTime()
    {
        if (currentSprite && costumesManager && ownershipChecked)
        {
            currentSprite.enabled = true;
            currentSprite.GetComponent<SkeletonAnimation>().enabled = true;
            currentColour = playerNum;
        }
    }

    /// <summary>
    /// Forwards the request to the master together with playerNum, and keeps the arguments for
    /// AskAgain.
    /// </summary>
    void RequestColor(int colour, int costume, bool backwards, bool character)
    {
        costumesManagerPhotonView.RPC("RequestColor", PhotonTargets.MasterClient, colour, costume, playerNum, backwards, character);
        rememberColour = colour;
        rememberCostume = costume;
        rememberBackwards = backwards;
        rememberCharacter = character;
    }

    public void AskAgain()
    {
        // Resends the stored request only while an answer is still pending.
        if (waitingForACostume)
        {
            RequestColor(rememberColour, rememberCostume, rememberBackwards, rememberCharacter);
        }
    }

    void NextCostume()
    {
		// Steps forward, wrapping from the last index to 0, past character, locked and
		// other-skeleton costumes; the redress uses on = true and sends no RPC.
		bool isVal = costumesManager.costumes[currentCostume].femaleSkeleton;
        do
        {
            if (currentCostume > costumesManager.costumes.Length - 2)
                currentCostume = 0;
            else
                currentCostume++;
        } while (costumesManager.costumes[currentCostume].character || costumesManager.costumes[currentCostume].femaleSkeleton != isVal ||
        costumesManager.costumes[currentCostume].locked);

        currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], true);
        SetCooldown(countdownTime);
    }

    void PrevCostume()
    {
        // Mirrors NextCostume, wrapping from 0 to the last index.
        bool isVal = costumesManager.costumes[currentCostume].femaleSkeleton;
        do
        {
            if (currentCostume < 1)
                currentCostume = costumesManager.costumes.Length - 1;
            else
                currentCostume--;
        } while (costumesManager.costumes[currentCostume].character || costumesManager.costumes[currentCostume].femaleSkeleton != isVal ||
        costumesManager.costumes[currentCostume].locked);

        currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], true);
        SetCooldown(countdownTime);
    }

    void SetCooldown(float time)
    {
        // Online, the cooldown doubles; for example, a countdownTime of 0.2 becomes 0.4 seconds.
        cooldownTimer = time;
        if (NetworkManager.instance){
            cooldownTimer *= 2;
        }
    }

    void SwitchSprite(bool val)
    {
        // Enables exactly one of the two skeletons and caches its SkeletonAnimation for tinting.
        hueSprite.enabled = !val;
        hueSprite.GetComponent<SkeletonAnimation>().enabled = !val;
        valSprite.enabled = val;
        valSprite.GetComponent<SkeletonAnimation>().enabled = val;
        currentSprite = val ? valSprite : hueSprite;
        skeletonAnimation = currentSprite.GetComponent<SkeletonAnimation>();
    }

    void PlayReadySound(bool isVal, string costumeCode)
    {
		SoundManager.PlayVoice("Select", isVal, 0, 2, costumeCode);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

        // Writes five values in a fixed order; the reading branch must take them in that same
        // order.
        if (stream.isWriting)
        {
            stream.SendNext(state);
            stream.SendNext(currentColour);
            stream.SendNext(currentCostume);

            stream.SendNext(prevColour);
            stream.SendNext(prevCostume);
        }
        else
        {
            CharacterSelectStates receivedState = (CharacterSelectStates)(int)stream.ReceiveNext();
            // Like UpdateState, only remote clients accept the received state, and never inactive.
            if (ownershipChecked && !owned && receivedState != CharacterSelectStates.inactive)
            {
                state = receivedState;
            }
            currentColour = (int)stream.ReceiveNext();
            currentCostume = (int)stream.ReceiveNext();

            prevColour = (int)stream.ReceiveNext();
            prevCostume = (int)stream.ReceiveNext();

            // Once costumes are initialized, the received values retint the skeleton and redress
            // it on every serialize.
            if (skeletonAnimation && costumesManager && costumesManager.Initialized())
            {
				bool on = (!costumesManager.costumes[prevCostume].character && !costumesManager.costumes[currentCostume].character);
                Color c = costumesManager.GetColor(playerNum);
                skeletonAnimation.skeleton.R = c.r;
                skeletonAnimation.skeleton.G = c.g;
                skeletonAnimation.skeleton.B = c.b;
                skeletonAnimation.skeleton.A = c.a;
				
				SwitchSprite(costumesManager.costumes[currentCostume].femaleSkeleton);
                currentSprite.GetComponent<AnimationSetter>().DressUpAll(costumesManager.costumes[currentCostume], on);
            }
        }
    }
}
