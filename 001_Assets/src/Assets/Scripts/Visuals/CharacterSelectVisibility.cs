/*
 * Each frame, shows or hides this object's renderer from a per-state flag. The state comes from
 * the CharacterSelect found on the parent, grandparent or great-grandparent. Two checks can then
 * hide it: a required costume code, and whether this player is the colourmaster.
 */
using UnityEngine;

public class CharacterSelectVisibility : MonoBehaviour {

	public bool visibleFromStart;
	public bool visibleOnCharacterSelect;
	public bool visibleOnColorSelect;
	public bool visibleOnCostumeSelect;
	public bool visibleAfterConfirmation;
	public bool moveWhenSelect;
	public bool colorlessAtFirst;
	public bool hideIfColourmaster;
	public string onlyWithCharacter;

	private Renderer sprite;
	private CharacterSelect characterSelect;

	void Start ()
	{
		// Uses a SpriteRenderer if there is one, and a MeshRenderer otherwise.
		sprite = GetComponent<SpriteRenderer> ();
		characterSelect = transform.parent.GetComponent<CharacterSelect> ();
		if (characterSelect == null)
			characterSelect = transform.parent.parent.GetComponent<CharacterSelect>();
		if (characterSelect == null)
			characterSelect = transform.parent.parent.parent.GetComponent<CharacterSelect>();
		if (sprite == null)
			sprite = GetComponent<MeshRenderer>();

		// colorlessAtFirst needs a ColoredObject on the same object. It is white while the state
		// is inactive and coloured during character select.
		if (colorlessAtFirst)
			GetComponent<ColoredObject>().GoWhite();
	}
	
	void Update ()
	{
		// enabled is only written when it differs from the flag for the current state.
		switch (characterSelect.state)
		{
		case CharacterSelectStates.inactive:
			if (colorlessAtFirst)
				GetComponent<ColoredObject>().GoWhite();
			if (visibleFromStart && !sprite.enabled)
				sprite.enabled = true;
			if (!visibleFromStart && sprite.enabled)
				sprite.enabled = false;
			break;
		case CharacterSelectStates.characterSelect:
			if (colorlessAtFirst)
				GetComponent<ColoredObject>().GoColor();
			if (visibleOnCharacterSelect && !sprite.enabled)
				sprite.enabled = true;
			if (!visibleOnCharacterSelect && sprite.enabled)
				sprite.enabled = false;
			break;
		case CharacterSelectStates.colourSelect:
			if (visibleOnColorSelect && !sprite.enabled)
				sprite.enabled = true;
			if (!visibleOnColorSelect && sprite.enabled)
				sprite.enabled = false;
			break;
		case CharacterSelectStates.costumeSelect:
			if (visibleOnCostumeSelect && !sprite.enabled)
				sprite.enabled = true;
			if (!visibleOnCostumeSelect && sprite.enabled)
				sprite.enabled = false;
			break;
		case CharacterSelectStates.ready:
			if (visibleAfterConfirmation && !sprite.enabled)
				sprite.enabled = true;
			if (!visibleAfterConfirmation && sprite.enabled)
				sprite.enabled = false;
			break;
		default:
			break;
		}
		// These checks run after the state flags and can only hide. An empty onlyWithCharacter
		// turns off the costume-code filter.
		if (onlyWithCharacter != string.Empty && sprite.enabled && GameManager.instance.GetComponent<CostumesManager>().GetCostume(characterSelect.playerNum).code != onlyWithCharacter)
			sprite.enabled = false;
		if (hideIfColourmaster && GameManager.instance.IsItCMaster() && characterSelect.playerNum == InputParser.GetGamePad() && sprite.enabled)
						sprite.enabled = false;
	}

	/// <summary>
	/// Reports only the state flag and ignores the costume and colourmaster checks. In any other
	/// state it returns the current renderer state.
	/// </summary>
	public bool IsToBeShown()
	{
		switch (characterSelect.state)
		{
		case CharacterSelectStates.inactive:
			return visibleFromStart;
		case CharacterSelectStates.characterSelect:
			return visibleOnCharacterSelect;
		case CharacterSelectStates.colourSelect:
			return visibleOnColorSelect;
		case CharacterSelectStates.costumeSelect:
			return visibleOnCostumeSelect;
		case CharacterSelectStates.ready:
			return visibleAfterConfirmation;
		default:
			return sprite.enabled;
		}
	}
}
