/*
 * Tints a sprite every frame with the colour of the player it is linked to, or with grey while it
 * is marked white, and can also swap the sprite per player. Initialize resolves the player number
 * from the linked object's MovementController or CharacterSelect, and Update does nothing until
 * that number is set. ChangeColor and GoColor skip the player whose index equals the current
 * gamepad while the game manager's mode is 4.
 */
using UnityEngine;

public class ColoredObject : MonoBehaviour
{
    public GameObject lookAt;
    public Sprite[] textureBasedOnPlayer;
    public bool actuallyDontChangeColor;
    public float transparency;


    private SpriteRenderer sprite;
    private CostumesManager costumesManager;
    public bool white;
    private bool initialized = false;
    /// <summary>
    /// -1 means no player has been resolved, and Update skips all work while it stays -1.
    /// </summary>
    private int playerNum = -1;

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Can be called again. The sprite and manager are cached once, and newLookAt is taken only
    /// when lookAt is still empty, so a target assigned in the inspector wins.
    /// </summary>
    public void Initialize(GameObject newLookAt = null)
    {
        if (sprite == null)
        {
            sprite = gameObject.GetComponent<SpriteRenderer>();
        }

        if (costumesManager == null)
        {
            costumesManager = GameManager.instance.GetComponent<CostumesManager>();
        }


        if (lookAt == null && newLookAt != null)
        {
            lookAt = newLookAt;
        }

        // MovementController is checked first, so it wins when both components are present. If
        // neither is present, playerNum keeps its previous value.
        if (lookAt && lookAt.GetComponent<MovementController>())
        {
            playerNum = lookAt.GetComponent<MovementController>().playerNum;
        }
        else if (lookAt && lookAt.GetComponent<CharacterSelect>())
        {
            playerNum = lookAt.GetComponent<CharacterSelect>().playerNum;
        }

        initialized = true;
    }

    void Update()
    {
        if (playerNum != -1 && lookAt && initialized)
        {
            // if white, make white. otherwise, set actual colour.
            if (!actuallyDontChangeColor)
            {
                if (!white)
                {
                    ChangeColor(costumesManager.GetColor(playerNum));
                }
                else
                {
                    ChangeColor(Color.grey);
                }
            }
            
            // if the list of textures in nonempty, choose a texture depending on playerNum
            if (textureBasedOnPlayer.Length > 0)
            {
                // playerNum indexes the array directly, so the array needs an entry for every
                // player number that can occur.
                sprite.sprite = textureBasedOnPlayer[playerNum];
            }
        }
    }

    public void ChangeColor(Color color)
    {
        // A GetGamePad result of -1 is treated as gamepad 0.
        int currentGamepad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
        if (!(playerNum == currentGamepad && GameManager.instance.gameMode == 4))
        {
            // Only alpha is reduced: an opaque colour with transparency 0.3 ends at alpha 0.7.
            color -= new Color(0, 0, 0, transparency);
            if (sprite != null)
            {
                sprite.color = color;
            }
            else
            {
                // Without a SpriteRenderer, the colour goes to the renderer's material instead.
                gameObject.renderer.material.color = color;
            }
        }
    }

    public void GoWhite()
    {
        white = true;
    }

    /// <summary>
    /// Uses the same player and mode guard as ChangeColor, so under it that player stays white.
    /// </summary>
    public void GoColor()
    {
        int currentGamepad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
        if (!(playerNum == currentGamepad && GameManager.instance.gameMode == 4))
        {
            white = false;
        }
    }
}
