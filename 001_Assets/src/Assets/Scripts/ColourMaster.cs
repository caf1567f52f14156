/*
 * Runs the touch controls of an on-screen ability panel. A touch on a usable ColourMasterGUI
 * button either shows or hides the panel, or picks up that button's ability as a reticle that
 * follows the finger. On release, the reticle is spent through Activate at the drop point when
 * CanBePlaced allows it; otherwise it is sent back to its button. A quick swipe with nothing
 * picked up instead sets the level manager's backplane prefab by direction. Update carries the
 * selection, reticle and touch timing as shared state across frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColourMaster : MonoBehaviour
{

    public float initialPosX;
    public float movementX; //for one slot
    public float barMoveSeconds; //how long it is for the bar to move one slot to the left
    //prefabs ->
    public GameObject playerPrefab;
    public GameObject bombPrefab;
    public GameObject paintBrushPrefab;
    public GameObject backPlaneLeftPrefab;
    public GameObject backPlaneRightPrefab;
    public GameObject backPlaneUpPrefab;
    public GameObject backPlaneDownPrefab;
    public GameObject controlsSwapParticleObject;
    public GameObject lightningParticleObject;
    public GameObject grayscaleParticleObject;
    public GameObject reticle;
    public GameObject blobReticle;
    public Sprite normalReticleSprite;
    public Sprite negativeReticleSprite;
    public GameObject expandPrefab;
    public float bombDelay;
    public float paintBrushDelay;
    public float lightningDelay;
    public float blackWhiteDelay;
    public float reverseControlsDelay;
    public float grayManTime = 6;
    public Animator parentAnimator;

    private LevelManager levelManager;
    private ColourMasterGUI selectedObject;
    private MasterFunctions selectedFunction = MasterFunctions.nothing;
    private bool touching;
    private bool expanded;
    GameObject expandObject;
    Vector3 firstTouchPos;
    Vector3 lastTouchPos;
    float touchingTime;
    Vector3 cameraOriginal;
    Vector3 cameraMovement;
    GameObject movingIcon;
    SpriteRenderer movingIconSpriteRenderer;
    ColourMasterGUI megaphone;
    float bombRadius;


	// Use this for initialization
	void Start ()
    {
        // Makes this object's parent a child of the main camera, so the panel moves with the
        // camera while it scrolls.
        transform.parent.parent = Camera.main.transform;
        parentAnimator.SetBool("show", true);
        levelManager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
        // The bomb radius is read once from the prefab's SphereCollider and reused for the overlap
        // and cast tests in Activate.
        bombRadius = bombPrefab.GetComponent<SphereCollider>().radius;
        StartCoroutine("TriggerAutoScroll");
	}
	
	// Update is called once per frame
	void Update ()
    {
        // touchingTime counts how long the current touch has lasted; it is reset when a touch
        // starts and later decides whether a release counts as a swipe (under one second).
        if (touching)
        {
            touchingTime += Time.deltaTime;
        }

        // touching still holds the previous frame's state here, so this branch runs only on the
        // first frame of a touch, and only when no ability is already picked up.
        if (InputParser.GetTouching() && !touching && selectedFunction == MasterFunctions.nothing)
        {
            touchingTime = 0;
            firstTouchPos = InputParser.GetTouchPos();
            RaycastHit hit;

            // A ray along +z from the touch point finds the button under the finger; anything
            // without a ColourMasterGUI is ignored.
            if (Physics.Raycast(InputParser.GetTouchPos(), Vector3.forward, out hit) && hit.collider.gameObject.GetComponent<ColourMasterGUI>())
            {
                ColourMasterGUI temp = hit.collider.gameObject.GetComponent<ColourMasterGUI>();
                if (temp.Usable())
                {
                    MasterFunctions function = temp.function;
                    switch((int)function) // dont ask me why this is an int
                    {
                        // Megaphone and noMegaphone buttons only toggle the panel's show animation
                        // and never start a drag.
                        case (int)MasterFunctions.megaphone:
                            parentAnimator.SetBool("show", true);
                            break;

                        case (int)MasterFunctions.noMegaphone:
                            parentAnimator.SetBool("show", false);
                            break;

                        default:
                            // Only positive function values start a drag; any other value falls
                            // through with no effect.
                            if ((int)function > 0)
                            {
                                selectedFunction = function;
                                // Buttons with a colour number of zero or more get the blob
                                // reticle, the others the plain one; either is spawned at the
                                // button's own position.
                                GameObject temp2 = temp.colorNum > -1 ? blobReticle : reticle;
                                movingIcon = (GameObject)Instantiate(temp2, hit.collider.transform.position, hit.collider.transform.rotation);
                                movingIconSpriteRenderer = movingIcon.GetComponentInChildren<SpriteRenderer>();
                                selectedObject = temp;
                                // The panel stays hidden while dragging and is shown again on
                                // activation or cancel.
                                parentAnimator.SetBool("show", false);
                            }
                            break;
                    }
                }
            }
        }

        else if (InputParser.GetTouching() && touching)
        {
            // lastTouchPos keeps the latest held point; both the placement check and the swipe
            // logic read it after release.
            lastTouchPos = InputParser.GetTouchPos();

            if (movingIcon)
            {
                // The reticle sprite is switched every frame to show whether the current point is
                // a valid drop.
                movingIconSpriteRenderer.sprite = CanBePlaced() ? normalReticleSprite : negativeReticleSprite;
            }
        }

        else if (!InputParser.GetTouching() && touching)
        {
            // Release with an ability picked up: it is placed if valid, otherwise cancelled.
            if (selectedFunction != MasterFunctions.nothing)
            {
                if (CanBePlaced())
                {
                    Activate(lastTouchPos + Vector3.forward * 10);
                }
                else
                {
                    if (selectedFunction != MasterFunctions.paintBrush)
                    {
                        movingIconSpriteRenderer.sprite = normalReticleSprite;
                    }
                    // On cancel, the reticle is handed to MoveTowards aimed at its source button
                    // rather than destroyed. The selection and panel are then reset so a new touch
                    // can start.
                    movingIcon.GetComponent<MoveTowards>().Initialize(selectedObject.gameObject, 50, true);
                    movingIcon = null;
                    movingIconSpriteRenderer = null;
                    selectedFunction = MasterFunctions.nothing;
                    parentAnimator.SetBool("show", true);
                }

            }

            else if (touchingTime < 1)
            {
                // Release with nothing picked up: a touch under one second that moved more than 3
                // units counts as a swipe, and its larger axis picks the backplane. For example, a
                // move of (4, -1) has length about 4.1; x dominates and is positive, so the right
                // prefab is chosen. Ties between the axes go to the vertical branch.
                Vector3 diff = lastTouchPos - firstTouchPos;              
                if (diff.magnitude > 3)
                {
                    if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
                    {
                        if (diff.x > 0)
                        {
                            levelManager.backplane = backPlaneRightPrefab;
                        }
                        else
                        {
                            levelManager.backplane = backPlaneLeftPrefab;
                        }
                    }
                    
                    else
                    {
                        if (diff.y > 0)
                        {
                            levelManager.backplane = backPlaneUpPrefab;
                        }
                        else
                        {
                            levelManager.backplane = backPlaneDownPrefab;
                        }
                    }
                }
            }
        }


        // This is refreshed only after the branches above, which is what lets them compare the
        // previous frame's touch state with the current one.
        touching = InputParser.GetTouching();

        if (selectedFunction != MasterFunctions.nothing && touching)
        {
            // The reticle tracks the finger one unit further along +z than the touch point.
            movingIcon.transform.position = InputParser.GetTouchPos() + Vector3.forward;
        }
	}

    /// <summary>
    /// Tests lastTouchPos for the selected ability; abilities not tested here are always placeable.
    /// </summary>
    bool CanBePlaced()
    {
        if (selectedFunction == MasterFunctions.bomb || selectedFunction == MasterFunctions.grayMan)
        {
            // Casts a radius-1 sphere along +z from 20 units behind the touch point. Any collider
            // hit whose tag is not Player, Backplane, PowerUp or ColourmasterGUI blocks a bomb or
            // grayMan drop.
            RaycastHit[] hits = Physics.SphereCastAll(new Ray(lastTouchPos + Vector3.back * 20, Vector3.forward), 1);

            foreach (RaycastHit hit in hits)
            {
                string tag = hit.collider.gameObject.tag;
                if (tag != "Player" && tag != "Backplane" && tag != "PowerUp" && tag != "ColourmasterGUI")
                {
                    return false;
                }
            }
        }

        if (selectedFunction == MasterFunctions.paintBrush)
        {
            // Paint is refused if a ForceZone or AlignmentZone lies within one unit of the same
            // point Activate will receive (10 units along +z).
            Collider[] colliders = Physics.OverlapSphere(lastTouchPos + Vector3.forward * 10, 1);
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].gameObject.tag == "ForceZone" || colliders[i].gameObject.tag == "AlignmentZone")
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Spends the selected ability at a world position; Update passes the release point moved 10
    /// units along +z.
    /// </summary>
    void Activate(Vector3 position)
    {
        switch (selectedFunction)
        {
            case MasterFunctions.bomb:
                bool bombable = false;

                if (!Physics.CheckSphere(position, bombRadius))
                {
                    bombable = true;
                }

                Collider[] checkSphere = Physics.OverlapSphere(position, bombRadius);
                for (int i = 0; i < checkSphere.Length; i++)
                {
                    if (checkSphere[i].gameObject.tag != "ForceZone" || checkSphere[i].gameObject.tag != "AlignmentZone")
                    {
                        bombable = true;
                    }
                }

                RaycastHit[] hits = Physics.SphereCastAll(new Ray(position + Vector3.back * 20, Vector3.forward), bombRadius * 1);
                foreach (RaycastHit hit in hits)
                {
                    string tag = hit.transform.gameObject.tag;
                    if (tag == "Player" || hit.transform.gameObject.name == "Waterfall" || tag == "ForceZone" || tag == "AlignmentZone")
                    {
                        bombable = true;
                    }
                }

                if (bombable)
                {
                    // The bomb is spawned with this object's rotation and a detonation time of
                    // twice bombDelay, and only then is the button marked used.
                    GameObject bomb = (GameObject)Instantiate(bombPrefab, position, transform.rotation);
                    bomb.GetComponent<Bomb>().detonationTime = bombDelay * 2;
                    selectedObject.Use();
                }
                break;

            case MasterFunctions.grayMan:
                // Any existing player whose number matches the current gamepad is destroyed and
                // replaced by a fresh player prefab at the drop point with the same number.
                foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
                {
                    if (player.GetComponent<MovementController>().playerNum == InputParser.GetGamePad())
                    {
                        Destroy(player);
                    }
                }
                GameObject grayman = (GameObject)Instantiate(playerPrefab, position, Quaternion.identity);
                MovementController controller = grayman.GetComponent<MovementController>();
                controller.playerNum = InputParser.GetGamePad();

                // The new player gets a Suicide component set to grayManTime seconds.
                grayman.AddComponent<Suicide>().seconds = grayManTime;

                // Platforms rebuild their player lists because a player object was just replaced.
                foreach (Platform platform in FindObjectsOfType<Platform>())
                {
                    platform.RefreshPlayerList();
                }
                selectedObject.Use();
                break;

            case MasterFunctions.paintBrush:
                SoundManager.Play("Colourmaster/PaintBlob");
                GameObject instance = (GameObject)Instantiate(paintBrushPrefab, position + Vector3.forward, Quaternion.identity);
                // The spawned brush sits one unit further along +z and takes the button's colour
                // number.
                instance.GetComponentInChildren<BackPlane>().SetColor(selectedObject.colorNum);
                selectedObject.Use();

                break;

            case MasterFunctions.lightning:
                // Granted as a powerup to the current gamepad's player with lightningDelay as its
                // time. The particles are parented to the camera one unit ahead so they stay in
                // view.
                GameObject.Find("_LevelManager").GetComponent<PowerupsController>().GetAPowerup(InputParser.GetGamePad(), PowerupTypes.lightning, lightningDelay, true);
                
                GameObject particles = (GameObject)Instantiate(lightningParticleObject, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);
                particles.transform.parent = Camera.main.transform;
                selectedObject.Use();
                break;

            case MasterFunctions.blackWhite:
                GameObject.Find("_LevelManager").GetComponent<PowerupsController>().GetAPowerup(InputParser.GetGamePad(), PowerupTypes.grayScale, blackWhiteDelay, true);

                GameObject particles2 = (GameObject)Instantiate(grayscaleParticleObject, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);
                particles2.transform.parent = Camera.main.transform;
                selectedObject.Use();

                break;


            case MasterFunctions.reverseControls:
                // Reverse controls applies shakeControls to every object tagged Player, using each
                // one's own player number.
                foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
                {
                    GameObject.Find("_LevelManager").GetComponent<PowerupsController>().GetAPowerup(player.GetComponent<MovementController>().playerNum, PowerupTypes.shakeControls, reverseControlsDelay, true);
                }

                GameObject particles3 = (GameObject)Instantiate(controlsSwapParticleObject, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);
                particles3.transform.parent = Camera.main.transform;
                selectedObject.Use();
                break;
        }

        // Whatever case ran, every button gets a global cooldown and the drag state is cleared.
        foreach (ColourMasterGUI temp in FindObjectsOfType<ColourMasterGUI>())
        {
            temp.GlobalCooldown();
        }
        Destroy(movingIcon);
        selectedFunction = MasterFunctions.nothing;
        // If the animator reference is missing, it is fetched again from the parent before the
        // panel is shown.
        if (!parentAnimator)
        {
            parentAnimator = transform.parent.GetComponent<Animator>();
        }
        parentAnimator.SetBool("show", true);
        selectedObject = null;
    }

    /// <summary>
    /// Waits two seconds after Start, then asks the level manager to begin auto-scrolling.
    /// </summary>
    IEnumerator TriggerAutoScroll()
    {
        yield return new WaitForSeconds(2); //how many seconds until the camera moves.
        levelManager.TriggerAutoScroll(true, 0, new Vector3(0, 0, 0));
    }
    
}
