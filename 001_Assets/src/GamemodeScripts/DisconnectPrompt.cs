/*
 * Waits for a menu confirm or back press, tells the network manager to disconnect or stay
 * connected, then destroys this prompt object.
 */
using UnityEngine;

public class DisconnectPrompt : MonoBehaviour
{
	void Start () 
	{
	
	}

	void Update ()
	{
		if(InputParser.GetMenuNextDown(false))
		{
			if(NetworkManager.instance)
				NetworkManager.instance.Disconnect();

			Destroy(this.gameObject);
		}
		else if(InputParser.GetMenuBackDown(false))
		{
			if(NetworkManager.instance)
				NetworkManager.instance.DontDisconnect();

			Destroy(this.gameObject);
		}
	}

	private void OnDestroy()
	{
	}
}
