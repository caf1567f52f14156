/*
 * Cycles an enemy between open and closed on a timer while its Breakable health stays above zero,
 * switching skeleton animations, playing sounds and sliding two shell objects between fixed local
 * positions. Each flip restarts moveTimer, which drives the one-second slide; afterwards an open
 * clamper loops Idle and a closed one disables its collider.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class Clamper : MonoBehaviour
{
	private SkeletonAnimation animation;
	private Breakable breakable;
	public float toggleTimer;
	public float openTime = 5.0f;
	public float closeTime = 5.0f;
	public GameObject leftShell;
	public GameObject rightShell;
	private float moveTimer = 1.0f;
	private bool open = true;
	private Vector3 leftShellOpen = new Vector3(-2.5f, 0, -0.1f);
	private Vector3 leftShellClosed = new Vector3(-1.0f, 0, -0.1f);
	private Vector3 rightShellOpen = new Vector3(2.5f, 0, -0.1f);
	private Vector3 rightShellClosed = new Vector3(1.0f, 0, -0.1f);
	private AudioClip openClip;
	private AudioClip closeClip;

	// Use this for initialization
	void Start ()
	{
		// An unset timer starts the first open phase at openTime, so the clamper begins open.
		if(toggleTimer == 0)
		{
			toggleTimer = openTime;
		}
		
		animation = gameObject.GetComponent<SkeletonAnimation>();
		breakable = gameObject.GetComponent<Breakable>();
		openClip = SoundManager.GetClip("Enemy/ClamperOpen");
		closeClip = SoundManager.GetClip("Enemy/ClamperClose");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(breakable.health > 0)
		{
			if(toggleTimer > 0)
			{
				toggleTimer -= Time.deltaTime;
	        }
	        else if(toggleTimer < 0)
	        {
	            animation.loop = false;
	            if(open==true)
	            {
	                open = false;
	                animation.AnimationName="Contract";
	                // Adding rather than assigning keeps the overshoot below zero, so phase
	                // lengths do not drift with frame time.
	                toggleTimer += closeTime;
	                audio.PlayOneShot(closeClip);
	            }
	            else
	            {
	                collider.enabled = true;
	                open = true;
	                animation.AnimationName="Expand";
	                toggleTimer += openTime;
	                audio.PlayOneShot(openClip);
	            }
	            moveTimer=0;
	        }
	        
	        
	        
		        if(moveTimer < 1.0f)
		    {
		        moveTimer += Time.deltaTime;
		        if(open)
		        {
		            // Lerp clamps t, so the shells reach fully open after half a second.
		            leftShell.transform.localPosition=Vector3.Lerp(leftShellClosed, leftShellOpen, moveTimer*2);
		            rightShell.transform.localPosition=Vector3.Lerp(rightShellClosed, rightShellOpen, moveTimer*2);
		        }
		        else
		        {
		            // Here t stays negative for the first half second, holding the shells open;
		            // e.g. at moveTimer 0.75, t is 0.5 and the left shell sits at x -1.75.
		            leftShell.transform.localPosition=Vector3.Lerp(leftShellOpen, leftShellClosed, moveTimer*2-1);
		            rightShell.transform.localPosition=Vector3.Lerp(rightShellOpen, rightShellClosed, moveTimer*2-1);
		        }
		    }
			else
			{
				if(open)
				{
					animation.loop = true;
	            	animation.AnimationName="Idle";
				}
				else
				{
					collider.enabled = false;
				}
	        }
		}
	}
}
