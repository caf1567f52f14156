/*
 * Drives a coloured background plane. Start swaps the original palette, or the waterfall palette
 * in gameMode 4, for shuffle, plays the chosen entry animation and caches the Animator. Update
 * colours the plane while no colour has been set, counts down an optional lifetime, drifts the
 * plane away from the camera and turns the Animator off once it idles. Both SetColor overloads
 * fetch a palette colour from GameManager and apply it to this renderer and its direct children.
 */
using UnityEngine;

public class BackPlane : MonoBehaviour
{
	/// <summary>
	/// 0 disables the Animator; 1 to 4 start 55 units left, right, below or above the camera and
	/// sweep in; 5 grows and 6 shrinks at the camera centre; -1 picks one of 1 to 4 at random.
	/// </summary>
	public int transition;
	public bool autoInit;
	public bool disableAnimator;
	/// <summary>
	/// Any value outside 0 to 3, including this default, makes SetColor(int) choose a random
	/// colour.
	/// </summary>
	public int backNumber = -1;
	public ColourPalette palette = ColourPalette.shuffle;
	public bool followsCamera = true;
	/// <summary>
	/// -1 keeps the plane forever. A positive value counts down, and once it reaches 0 or less the
	/// object is destroyed on the next Update.
	/// </summary>
	public float lifetime = -1f;
	public bool moveBack = true;
	public bool useDefaultAnimation = true;
    private bool initialized;

	private Color backColor;
	private GameManager gameManager;
	private Animator tempAnimator;

	void Start()
	{
		// The same palette swap repeats in Update and in both SetColor overloads, so no colour is
		// requested with the original palette, or with waterfall in gameMode 4.
		if (this.palette == ColourPalette.original || (this.palette == ColourPalette.waterfall && GameManager.instance.gameMode == 4))
		{
			this.palette = ColourPalette.shuffle;
		}

		if (this.useDefaultAnimation)
		{
			// Runs before tempAnimator is assigned below, so InitAnimation fetches the Animator
			// itself.
			this.InitAnimation();
		}

		this.gameManager = GameManager.instance;
		this.tempAnimator = base.GetComponent<Animator>();
		// autoInit pushes the plane 10 units forward and rotates it 270 degrees about X.
		if (this.autoInit)
		{
			
			base.transform.position += Vector3.forward * 10f;
			base.transform.rotation = Quaternion.Euler(270f, 0f, 0f);
		}
	}

	void Update()
	{
        if (!initialized)
        {
            if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == 4))
            {
                palette = ColourPalette.shuffle;
            }

            // Colours the plane only while backColor is still all zero, which is its default
            // before any SetColor call.
            if (backColor == new Color(0f, 0f, 0f, 0f))
            {
                SetColor(backNumber);
            }
        }

		if (this.lifetime > 0f)
		{
			this.lifetime -= Time.deltaTime;
		}
		else if (this.lifetime != -1f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		if (this.moveBack)
		{
			// Moves the plane away by 0.01 units per second.
			base.transform.position += new Vector3(0f, 0f, Time.deltaTime / 100f);
		}
		if (this.tempAnimator != null && this.useDefaultAnimation)
		{
			// Once the base layer reaches BackplaneIdle, the Animator is switched off and the pose
			// is frozen.
			if (this.tempAnimator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base.BackplaneIdle"))
			{
				this.tempAnimator.enabled = false;
			}
		}
		// Forces the Animator off on every frame while disableAnimator is set.
		if (this.tempAnimator != null && this.disableAnimator)
		{
			this.tempAnimator.enabled = false;
		}
	}

	public void SetColor()
	{
		if (this.palette == ColourPalette.original || (this.palette == ColourPalette.waterfall && GameManager.instance.gameMode == 4))
		{
			this.palette = ColourPalette.shuffle;
		}

		if (!this.gameManager)
		{
			this.gameManager = GameManager.instance;
		}
		// GameManager picks a random colour index, which is kept as backNumber.
		this.backNumber = this.gameManager.getRandBackColor();
		this.backColor = this.gameManager.getColor(this.backNumber, this.palette);
		if (this.renderer)
		{
			this.renderer.material.color = this.backColor;
		}
		if (this.followsCamera)
		{
			base.transform.parent = Camera.main.transform;
		}
		// Iterating a Transform visits only direct children, so grandchildren keep their colour.
		foreach (Transform transform in base.transform)
		{
			if (transform.renderer != null)
			{
				transform.renderer.material.color = this.backColor;
			}
		}
	}

	public void SetColor(int i)
	{
		if (this.palette == ColourPalette.original || (this.palette == ColourPalette.waterfall && GameManager.instance.gameMode == 4))
		{
			this.palette = ColourPalette.shuffle;
		}

		// Only indices 0 to 3 are used directly; any other value falls back to a random colour.
		if (i < 4 && i >= 0)
		{
			if (!this.gameManager)
			{
				this.gameManager = GameManager.instance;
			}
			this.backNumber = i;
			this.backColor = this.gameManager.getColor(i, this.palette);
			if (this.renderer)
			{
				this.renderer.material.color = this.backColor;
			}
			if (this.followsCamera)
			{
				base.transform.parent = Camera.main.transform;
			}
			foreach (Transform transform in base.transform)
			{
				if (transform.renderer != null)
				{
					transform.renderer.material.color = this.backColor;
				}
			}
		}
		else
		{
			this.SetColor();
		}
	}

	private void InitAnimation()
	{
        if (!tempAnimator)
        {
            tempAnimator = GetComponent<Animator>();
        }

		if (tempAnimator!=null)
		{
			if (this.transition == 0)
			{
				this.tempAnimator.enabled = false;
			}
			else if (this.transition == 1)
			{
				base.transform.position = new Vector3(Camera.main.transform.position.x - 55f, Camera.main.transform.position.y, 21f);
				this.tempAnimator.SetTrigger("SweepRight");
			}
			else if (this.transition == 2)
			{
				base.transform.position = new Vector3(Camera.main.transform.position.x + 55f, Camera.main.transform.position.y, 21f);
				this.tempAnimator.SetTrigger("SweepLeft");
			}
			else if (this.transition == 3)
			{
				base.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y - 55f, 21f);
				this.tempAnimator.SetTrigger("SweepUp");
			}
			else if (this.transition == 4)
			{
				base.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + 55f, 21f);
				this.tempAnimator.SetTrigger("SweepDown");
			}
			else if (this.transition == 5)
			{
				base.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 21f);
				this.tempAnimator.SetTrigger("Grow");
			}
			else if (this.transition == 6)
			{
				base.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 21f);
				this.tempAnimator.SetTrigger("Shrink");
			}
			else if (this.transition == -1)
			{
				// Random.Range with int arguments excludes the upper bound, so this picks one of
				// the four sweeps, 1 to 4, and then runs again with it.
				this.transition = UnityEngine.Random.Range(1, 5);
				this.InitAnimation();
			}
		}
	}
}
