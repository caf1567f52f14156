/*
 * Both renderers start hidden. Initialize shows them, following CharacterSelectVisibility if the
 * channel has one, and sets the controller and channel sprites from the given indices.
 */
using UnityEngine;

public class ControllerAppearance : MonoBehaviour {

	public SpriteRenderer channel;
	public SpriteRenderer controller;
	public Sprite[] channelSprites;
	public Sprite[] controllerSprites;

	public void Start ()
	{
		channel.enabled = false;
		controller.enabled = false;
	}

	public void Initialize(int controllerNum, int channelNum)
	{
		// Cleared first, so it stays empty when either index is -1 or controllerNum is 0.
		channel.sprite = null;
		// The channel's component decides this branch, and the controller's component is then read
		// as well.
		if (channel.GetComponent<CharacterSelectVisibility>())
		{
			channel.enabled = channel.GetComponent<CharacterSelectVisibility>().IsToBeShown();
			controller.enabled = controller.GetComponent<CharacterSelectVisibility>().IsToBeShown();
		}
		else
		{
			channel.enabled = true;
			controller.enabled = true;
		}
		// An index of -1 keeps the renderers' visibility but leaves the sprites unassigned.
		if (controllerNum == -1 || channelNum == -1)
		{
			return;
		}
		controller.sprite = controllerSprites [controllerNum];
		if (controllerNum != 0)
				channel.sprite = channelSprites [channelNum];

	}
}
