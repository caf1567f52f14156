/*
 * Mirrors breakables and triggers across Photon peers. Start gives each element its array index,
 * and elements send that index with hit or toggle data. Other clients then replay the change on
 * the same slot.
 */
using UnityEngine;

public class NetworkAide : Photon.MonoBehaviour
{
	public Breakable[] breakables;
	public TriggerScript[] triggers;

	void Start()
	{
		for(int i = 0; i < breakables.Length; i++)
		{
			breakables[i].PrepareNetwork(i, this);
		}

		for(int i = 0; i < triggers.Length; i++)
		{
			triggers[i].PrepareNetwork(i, this);
		}
	}

	public void SendBreakRPC(int num, int damage, int type, int player)
	{
		if(num != -1)
		{
			// OthersBuffered skips the sender and also replays the call to players who join later.
			photonView.RPC("Break", PhotonTargets.OthersBuffered, num, damage, type, player);
		}
	}

	[RPC]
	public void Break(int num, int damage, int type, int player)
	{
		if(breakables[num] != null)
		{
			breakables[num].Hit(damage, type, player, true);
		}
	}

	public void SendTriggerRPC(int num, bool on)
	{
		if(num != -1)
		{
			photonView.RPC("Trigger", PhotonTargets.OthersBuffered, num, on);
		}
	}

	[RPC]
	public void Trigger(int num, bool on)
	{
		if(triggers[num] != null)
		{
			if(on)
			{
				triggers[num].Activate(true);
			}
			else
			{
				triggers[num].Disactivate(true);
			}
		}
	}
}
