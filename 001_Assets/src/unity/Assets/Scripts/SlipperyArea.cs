/*
 * Trigger area holding a slipperiness value, default 70, whose enter and exit handlers test for
 * the Player tag.
 */
using UnityEngine;

public class SlipperyArea : MonoBehaviour {
	public float slipperiness = 70;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player") 
		{
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Player") 
		{
		}
	}
}
