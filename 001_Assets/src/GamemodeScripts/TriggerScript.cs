using UnityEngine;

/// <summary>
/// A switch players punch: each hit turns it on or off, its targets showing while it is on.
/// Online, a switch flipped here is flipped on the other clients through the level's NetworkAide
/// </summary>
public class TriggerScript : MonoBehaviour
{
	public GameObject[] targets;
	public float invulnerableSeconds = 0.5f;	//A punch touches it every physics step: one flip counts while this lasts

	private bool on;
	private float safeUntil;
	private int networkNum = -1;
	private NetworkAide networkAide;

	public void Hit()
	{
		if(Time.timeSinceLevelLoad < safeUntil)
		{
			return;
		}
		safeUntil = Time.timeSinceLevelLoad + invulnerableSeconds;
		if(on)
		{
			Disactivate(false);
		}
		else
		{
			Activate(false);
		}
	}

	public void PrepareNetwork(int newNum, NetworkAide newAide)
	{
		networkNum = newNum;
		networkAide = newAide;
	}

	public void Activate(bool fromNetwork)
	{
		Switch(true, fromNetwork);
	}

	public void Disactivate(bool fromNetwork)
	{
		Switch(false, fromNetwork);
	}

	private void Switch(bool newOn, bool fromNetwork)
	{
		if(NetworkManager.instance && !fromNetwork && networkAide != null)
		{
			networkAide.SendTriggerRPC(networkNum, newOn);
		}
		on = newOn;
		foreach(GameObject target in targets)
		{
			target.SetActive(on);
		}
	}
}
