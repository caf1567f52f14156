using UnityEngine;

/// <summary>
/// Sits on a Spine skeleton (with its SkeletonAnimation, and on players its Animator): plays the Spine animation
/// matching the Animator's state, or the one asked for by number, and wears a costume
/// </summary>
public class AnimationSetter : MonoBehaviour {

	public bool female;																	//Whether this is Val's skeleton (else Hue's)
	public string[] animations = {"idle", "run", "superSpeed", "jump", "fall", "boost", "stunned",
		"punch", "airPunch", "downPunch", "chargePunch", "charge", "taunt", "taunt2", "extra14", "extra15", "extra16",
		"deathFront", "deathBack", "extra19", "extra20", "pose"};							//The skeleton's Spine animations by number (14-16, 19, 20: asked for by no code)
	[HideInInspector] public string costumeOverride = string.Empty;						//Code of a costume to show instead of the one worn (gallery)
	[HideInInspector] public bool hasSuperPunch;										//Whether the skeleton shows the super punch

	private SkeletonAnimation skeletonAnimation;
	private Animator animator;
	private Costume costume;															//The costume worn
	private int chosenAnimation = -1;													//Animation asked for by number; -1 follows the Animator

	void Awake() {
		skeletonAnimation = GetComponent<SkeletonAnimation>();
		animator = GetComponent<Animator>();
	}

	void Update() {
		ForceUpdate();
	}

	public void ForceUpdate() {															//Puts the current animation on the skeleton now
		int number = chosenAnimation >= 0 ? chosenAnimation : FromAnimator();
		Costume shown = costume;
		if (!string.IsNullOrEmpty(costumeOverride) && GameManager.instance) {
			Costume overridden = GameManager.instance.GetComponent<CostumesManager>().GetCostume(costumeOverride, female);
			if (overridden != null) {
				shown = overridden;
			}
		}
		string prefix = (shown != null && shown.character) ? shown.code + "/" : string.Empty;	//Characters have their own animations
		skeletonAnimation.AnimationName = prefix + animations[number];
	}

	private int FromAnimator() {
		if (!animator) {
			return 0;
		}
		if (animator.GetBool("stunned")) {
			return 6;
		}
		if (animator.GetInteger("tauntNum") >= 0) {
			return 12 + Mathf.Min(animator.GetInteger("tauntNum"), 1);
		}
		if (animator.GetBool("attacking")) {
			return 7 + Mathf.Clamp(animator.GetInteger("atkNum"), 0, 4);
		}
		if (animator.GetBool("boosting")) {
			return 5;
		}
		if (!animator.GetBool("grounded")) {
			return animator.GetBool("falling") ? 4 : 3;
		}
		if (animator.GetBool("superSpeed")) {
			return 2;
		}
		return Mathf.Abs(animator.GetFloat("moving")) > 0.1f ? 1 : 0;
	}

	public void ChangeCurrentAnimation(int number) {
		chosenAnimation = number;
	}

	public void DressUpAll(Costume newCostume, bool on = false, bool superPunch = false) {	//on: only the outfit changes, the same skeleton stays
		costume = newCostume;
		hasSuperPunch = superPunch;
	}

	public void SuperPunch(bool on) {
		DressUpAll(costume, false, on);
	}

	public void InitializeFromOutside(int playerNum, SkeletonAnimation newAnimation) {	//Dresses and tints a skeleton that no player moves as that player, and shows it
		skeletonAnimation = newAnimation;
		if (chosenAnimation < 0) {														//No player drives its Animator: it stands unless told otherwise
			chosenAnimation = 0;
		}
		Wear(playerNum);
		ForceUpdate();
		renderer.enabled = true;
	}

	public void MimicryOverride(int playerNum) {										//Shows another player's costume and colour
		Wear(playerNum);
	}

	private void Wear(int playerNum) {
		CostumesManager costumesManager = GameManager.instance.GetComponent<CostumesManager>();
		Color color = costumesManager.GetColor(playerNum);								//(which also sets up the manager's player lists)
		DressUpAll(costumesManager.GetCostume(playerNum), false, hasSuperPunch);
		if (costume.code == "CLON") {													//Clone costumes keep their own colours
			color = Color.white;
		}
		skeletonAnimation.skeleton.R = color.r;
		skeletonAnimation.skeleton.G = color.g;
		skeletonAnimation.skeleton.B = color.b;
		skeletonAnimation.skeleton.A = color.a;
	}
}
