/*
 * Turns the object about the Z axis so its up axis heads toward the nearest tagged Player in
 * range, or toward targetOverride, at up to maxSpeed degrees per second. Each frame the player
 * list may refresh. Rotate then takes a direction from GetTarget, adjusts it (right-axis swap,
 * maxFromVert clamp, keepAway flip) and turns toward it. With originOffset set, it also moves the
 * object so it orbits origin at that distance.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour
{
	
	public float maxSpeed = 10;
	public float maxFromVert = 180;
	/// <summary>
	/// Negative means no distance limit.
	/// </summary>
	public float maxTrackDist = -1;
	public float originOffset = 0;
	public bool parentIsOrigin = false;
	public bool keepUpright = false;
	public bool keepAway = false;
	public GameObject targetOverride;
	public bool useRight = false;
	
	/// <summary>
	/// Without targetOverride, the first search runs after half a second; until then GetTarget
	/// finds nobody and falls back to currTarget.
	/// </summary>
	private float playerListRefresh = 0.5f;
	private GameObject[] playerList;
	private Vector3 currTarget = Vector3.up;
	private Vector3 origin;
	
	private GameObject emptyParent;
	
	// Use this for initialization
	void Start ()
	{
		playerList = new GameObject[0];
		
		origin = transform.localPosition;
		if(parentIsOrigin)
		{
			if(transform.parent!=null)
			{
				emptyParent = new GameObject("emptyParent");
				
				emptyParent.transform.parent = transform.parent;
				emptyParent.transform.localPosition = transform.localPosition;
				transform.parent = emptyParent.transform;
				// Reparenting keeps the world position, so the object now sits at zero under the
				// new parent, which becomes its pivot.
				origin = Vector3.zero;
			}
			else
			{
				parentIsOrigin = false;
			}
		}
		
		if(originOffset > 0)
		{
			transform.localPosition = origin+transform.up*originOffset;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(targetOverride == null)
		{
			UpdatePlayerList();
		}
		
		if(emptyParent!=null)
		{
			// Inverts the grandparent's local scale, e.g. (2,1,1) gives (0.5,1,1), so that scale
			// does not stretch the object.
			emptyParent.transform.localScale = new Vector3(1.0f/emptyParent.transform.parent.localScale.x, 1.0f/emptyParent.transform.parent.localScale.y, 1.0f/emptyParent.transform.parent.localScale.z);
		}
		Rotate();
	}
	
	void UpdatePlayerList()
	{
		playerListRefresh -= Time.deltaTime;
		if(playerListRefresh <= 0)
		{
			playerList = GameObject.FindGameObjectsWithTag("Player");
			playerListRefresh = 0.5f;
		}
	}
	
	void Rotate()
	{
		currTarget = GetTarget();
		if(useRight)
		{
			// Turns the vector 90 degrees clockwise, e.g. (0,1) becomes (1,0).
			currTarget.Set(currTarget.y, -currTarget.x, currTarget.z);
		}
		
		// Vector3.Angle never exceeds 180, so the default never clamps. Otherwise a unit vector
		// maxFromVert degrees off world up, on x's side, replaces it; it is swapped again when
		// useRight is set. With 45 and (-3,-1), the result is (-0.707, 0.707).
		if(Vector3.Angle((useRight?Vector3.right:Vector3.up), currTarget) > maxFromVert)
		{
			currTarget = new Vector3(Mathf.Sin(maxFromVert*Mathf.Deg2Rad)*Mathf.Sign(currTarget.x), Mathf.Cos(maxFromVert*Mathf.Deg2Rad), 0);
			
			if(useRight)
			{
				currTarget.Set(currTarget.y, -currTarget.x, currTarget.z);
			}
		}
		
		if(keepAway)
		{
			currTarget *= -1;
		}
		
		Debug.DrawRay(transform.position, currTarget);
		
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(Vector3.forward, currTarget), Time.deltaTime*maxSpeed);
		
		if(Vector3.Angle((useRight?Vector3.right:Vector3.up), transform.right) > 90 && keepUpright)
		{
			// Negates the y scale; GetTarget multiplies by that scale's sign, so the aim reverses
			// while the object is flipped.
			transform.localScale = Vector3.Scale(transform.localScale, Vector3.right-Vector3.up+Vector3.forward);
		}
		
		if(originOffset > 0)
		{
			Vector3 targetPos = origin;
			if(transform.parent!=null)
			{
				targetPos+=transform.parent.position;
			}
			transform.position = targetPos+transform.up*originOffset;
		}
	}
	
	/// <summary>
	/// Returns the nearest in-range target relative to origin, with z dropped by the Vector2
	/// return; if there is none, returns the previous currTarget.
	/// </summary>
	Vector2 GetTarget()
	{
		Vector3 target = Vector3.zero;
		bool found = false;
		if(targetOverride == null)
		{
			for(int i=0; i<playerList.Length; i++)
			{
				if(playerList[i]!=null)
				{
					if(Vector3.Distance(transform.position, playerList[i].transform.position) < maxTrackDist || maxTrackDist < 0)
					{
						if(!found)
						{
							target = playerList[i].transform.position;
							found = true;
						}
						else if(Vector3.Distance(transform.position, playerList[i].transform.position) < Vector3.Distance(transform.position, target))
						{
							target = playerList[i].transform.position;
						}
					}
				}
			}
		}
		else
		{
			if(Vector3.Distance(transform.position, targetOverride.transform.position) < maxTrackDist || maxTrackDist < 0)
			{
				found = true;
				target = targetOverride.transform.position;
			}
		}
		
		if(found)
		{
			if(transform.parent!=null)
			{
				return (target-(origin+transform.parent.position))*Mathf.Sign(transform.localScale.y);
			}
			else
			{
				return (target-origin)*Mathf.Sign(transform.localScale.y);
			}
		}
		else
		{
			return currTarget;
		}
	}
}
