/*
 * Slows global time to scale for duration real seconds, then restores the previous time scale and
 * removes itself; a second live instance removes itself at once.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class FreezeFrame : MonoBehaviour
{
	private static FreezeFrame instance = null;
	private float startTime;
	public float duration = 0.5f;
	public float scale = 0.01f;
	private float startScale = 1.0f;
	
	void Awake ()
    {
		if(instance != null && instance!=this)
		{
			Destroy(this);
			return;
		}
		instance=this;
	}
	
	// Use this for initialization
	void Start ()
    {
		if (scale == 0)
		{
			Destroy(this);
		}
		else
		{
			StartCoroutine(Freeze());
		}
	}
	
	void FixedUpdate ()
	{
	}
	
	IEnumerator Freeze ()
	{
		startScale = Time.timeScale;
		Time.timeScale = scale;
		startTime = Time.realtimeSinceStartup;
		
		// Real time is used because scaled time barely advances while time is slowed.
		while(Time.realtimeSinceStartup-startTime < duration)
		{
			yield return new WaitForEndOfFrame();
		}
		
		Time.timeScale = startScale;
		
		Destroy(this);
	}
}
