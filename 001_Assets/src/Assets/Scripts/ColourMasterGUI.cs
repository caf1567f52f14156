/*
 * Drives one cooldown button. A child transform acts as a cover whose height shrinks as the
 * cooldown counts down, and when it reaches zero a recharge sound plays and the cover flashes
 * twice. Use starts the full cooldown, and for the paint brush it also fires every other
 * paint-brush button that is ready. GlobalCooldown applies a short cooldown when another button is
 * pressed. Usable reports ready only at exactly zero, which Update guarantees by clamping.
 */
using UnityEngine;
using System.Collections;

public class ColourMasterGUI : MonoBehaviour
{
    public MasterFunctions function;
    public float cooldownTime;
    public int colorNum = -1;
    public float initialCooldownTime = 4; //first cooldown is longer
    public float globalCooldownTime = 0.5f; //recharge whenever another button is pressed

    /// <summary>
    /// Seconds remaining. It is clamped to exactly 0 when finished, which Usable relies on.
    /// </summary>
    float cooldown;
    float currentCooldown; //for the cooldownTime (initialCooldownTime is shown in cover scaling incorrectly)
    GameManager manager;

    Transform cover;
    Color coverColor;
    Color flashingColor;

	// Use this for initialization
	void Start ()
    {
        manager = GameManager.instance;
        // GetComponentsInChildren includes this object, hence the check. The last other transform
        // found becomes the cover. With no child, cover stays null and all cover visuals and the
        // flash are skipped.
        foreach (Transform transform in GetComponentsInChildren<Transform>())
        {
            if (transform != this.transform)
            {
                cover = transform;
            }
        }

        // Starting with the longer initial cooldown means no button is usable when the scene
        // begins.
        cooldown = initialCooldownTime;
        currentCooldown = initialCooldownTime;
        if (cover != null)
        {
            coverColor = cover.gameObject.GetComponent<SpriteRenderer>().color;
        }

        // Lightning flashes black, and every other function flashes white.
        flashingColor = function == MasterFunctions.lightning ? Color.black : Color.white;

        // A colorNum of -1 keeps the sprite's own colour; otherwise the colour is read from the
        // manager's colorSet by index.
        if (GetComponent<SpriteRenderer>() && colorNum > -1)
        {
            GetComponent<SpriteRenderer>().color = manager.colorSet[colorNum];
        }
	}

    void Update()
    {
        if (cooldown > 0)
        {
            cooldown -= Time.deltaTime;
            if (cover != null)
            {
                // Height runs from 0.8 at the start of the cooldown down towards 0.05. For
                // example, with 2 of 4 seconds left it is 0.05 + 0.5 × 0.75 = 0.425.
                cover.localScale = new Vector3(0.8f, 0.05f + cooldown / currentCooldown * 0.75f, 1);
            }
            if (cooldown <= 0)
            {
                cooldown = 0;
                if (cover != null)
                {
                    cover.localScale = new Vector3(0.8f, 0, 1);
                    StartCoroutine("Flash");
                }
            }
        }
    }

    public void Use()
    {
        // The cooldown is set before the loop, so this button fails Usable and is not fired again
        // by its own loop.
        cooldown = cooldownTime;
        currentCooldown = cooldownTime;
        if (function == MasterFunctions.paintBrush)
        {
            foreach (ColourMasterGUI temp in FindObjectsOfType<ColourMasterGUI>())
            {
                if (temp.function == this.function && temp.Usable())
                {
                    // Each fired button runs the same loop, but its cooldown is already set before
                    // that loop, so only buttons that are still ready get fired and the chain
                    // ends.
                    temp.Use();
                }
            }
        }
    }

    public bool Usable()
    {
        return cooldown == 0;
    }

    public void GlobalCooldown()
    {
        // Only lengthens a shorter remaining cooldown and never shortens a longer one. A ready
        // button gets 0.5 s by default.
        if (cooldown < globalCooldownTime)
        {
            cooldown = globalCooldownTime;
            currentCooldown = globalCooldownTime;
        }
    }

    IEnumerator Flash()
    {
        SoundManager.Play("Colourmaster/CMrecharge", false, -0.05f);

        //flash as white
        if (cooldown <= 0)
        {
            cover.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            cover.gameObject.GetComponent<SpriteRenderer>().color = flashingColor;
        }
        yield return new WaitForSeconds(0.1f);

        //revert from white
        if (cooldown <= 0)
        {
            cover.transform.localScale = new Vector3(0.8f, 0, 1);
            cover.gameObject.GetComponent<SpriteRenderer>().color = coverColor;
        }

        yield return new WaitForSeconds(0.05f);

        //flash as white 2
        if (cooldown <= 0)
        {
            cover.transform.localScale = new Vector3(0.8f, 0.8f, 1);    
            cover.gameObject.GetComponent<SpriteRenderer>().color = flashingColor;
        }
        yield return new WaitForSeconds(0.1f);

        //revert from white 2
        if (cooldown <= 0)
        {
            cover.transform.localScale = new Vector3(0.8f, 0, 1);
            cover.gameObject.GetComponent<SpriteRenderer>().color = coverColor;
        }
    }
}
