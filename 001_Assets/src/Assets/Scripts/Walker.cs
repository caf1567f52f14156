/*
 * Moves a box-shaped walker along its facing by setting its position directly. It turns around at
 * walls, too-steep slopes and ledges, and falls or jumps along upDir. FixedUpdate checks the
 * ground, snaps to and tilts with the slope, chooses to turn, walk or fall, and applies the summed
 * offsets. Update runs the jump timer, fall speed and animation. Facing is the sign of the x
 * scale.
 */
using UnityEngine;

public class Walker : MonoBehaviour
{
	public float speed = 2.0f;
	public bool wallCheck = true;
	public bool ledgeCheck = true;
	public bool ledgeJump;
	public float maxFall = 10;
	public float gravity = 1;
	public float maxSlope = 30.0f;
	public bool hasAirControl;
	public float jumpStrength;
	public float jumpInterval;
	public Vector3 upDir = Vector3.up;
	public SkeletonAnimation animation;
	
	private float upDirReset;
	
	private bool jumping;
	
	private float fallVel;
	
	private LayerMask mask;
	
	private BoxCollider tempCollider;
	
	private Vector3 center;
	private Vector3 size;
	
	private float jumpTimer = -1;
	private bool isGrounded = true;
	
	private Breakable breakable;
	
	// Use this for initialization
	void Start ()
	{
		mask = (1<<LayerMask.NameToLayer("Platform"))+(1<<LayerMask.NameToLayer("PlatformNoPlayer"));
		
		tempCollider = (BoxCollider)collider;
		center = tempCollider.bounds.center;
		// Scaled half extents; the x scale is negative when facing left, hence the Abs.
		size = Vector3.Scale(tempCollider.size, transform.localScale)/2;
		size = new Vector3(Mathf.Abs(size.x),Mathf.Abs(size.y),Mathf.Abs(size.z));
		
		if(ledgeCheck)
		{
			ledgeJump = false;
		}
		
		jumpTimer = jumpInterval;
		
		fallVel = maxFall;
		
		breakable = gameObject.GetComponent<Breakable>();
		if(breakable != null)
		{
			breakable.upDir = upDir;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A jumpInterval of 0 leaves the timer at exactly 0, which fires neither branch, so no
		// timed jumps happen; a positive interval counts past zero, then jumps on the next
		// grounded frame.
		if(jumpTimer > 0)
		{
			jumpTimer -= Time.deltaTime;
		}
		else if(jumpTimer < 0 && isGrounded)
		{
			Jump();
		}
		
		if(fallVel < maxFall)
		{
			if(!isGrounded)
			{
				// fallVel is speed along -upDir and is negative while rising. With jumpStrength 5,
				// gravity 1 and maxFall 10, a jump starts at -5, peaks after 1 second and reaches
				// the cap after 3.
				fallVel = Mathf.Min(fallVel + jumpStrength * gravity * Time.deltaTime, maxFall);
			}
			else
			{
				fallVel = maxFall;
			}
		}
		
		if(jumping && fallVel > 0)
		{
			jumping = false;
		}
		SetAnimation();
	}
	
	void FixedUpdate ()
	{
		if(breakable==null || breakable.health > 0)
		{
		
			Vector3 scaler = Vector3.zero;
			
			center = tempCollider.bounds.center;
			
			// Not rechecked while rising, so ground at takeoff does not cancel the jump.
			if(!jumping)
			{
				isGrounded = CheckGrounded();
			}
			
			if(isGrounded)
			{
				scaler += CheckSlope();
			}
			
			
			// CheckWall returns false when blocked, so wall is true when a steep surface is ahead.
			bool wall = (wallCheck && !CheckWall(transform.right*transform.localScale.x));
			
			if(wall || !CheckMaxSlope() || (isGrounded && ledgeCheck && !CheckLedge(1,0)))
			{
				transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1,1,1));
			}
			else if(isGrounded || hasAirControl)
			{
				scaler += Move();
			}
			
			if(!isGrounded)
			{
				scaler += -upDir*fallVel*Time.deltaTime;
			}
			else if(ledgeJump && !CheckLedge(1,0))
			{
				Jump();
			}
			
			transform.position = transform.position+scaler;
		}
	}
	
	void Jump ()
	{
		isGrounded = false;
		jumpTimer = jumpInterval;
		fallVel = -jumpStrength;
		transform.rotation = Quaternion.identity;
		jumping = true;
	}
	
	Vector3 Move ()
	{
		return transform.right*transform.localScale.x*speed*Time.deltaTime;
	}
	
	bool CheckGrounded()
	{
		return CheckLedge(0, 0.1f)||CheckLedge(-1, 0.1f)||CheckLedge(1, 0.1f);
	}
	
	bool CheckWall(Vector3 dir)
	{
		RaycastHit hit = new RaycastHit();
		
		// The ray reaches one step past the body's edge, and surfaces belonging to this object are
		// ignored.
		if(Physics.Raycast(center, dir.normalized, out hit, size.x+speed*Time.deltaTime, mask) && !hit.transform.IsChildOf(transform) && QuickAngle(hit.normal, upDir) > maxSlope)
		{
			return false;
		}
		
		return true;
	}
	
	bool CheckLedge(int edge, float checkDist = 0)
	{
		if(checkDist == 0)
		{
			checkDist = Mathf.Abs(size.x)*2;
		}
		
		// Edge 1 is the leading side whatever the facing; a checkDist of 0 defaults to the full
		// body width below the feet.
		edge*=Mathf.FloorToInt(Mathf.Sign(transform.localScale.x));
		
		RaycastHit hit = new RaycastHit();
		
		Debug.DrawRay(center+(edge*(size.x*transform.right)),-transform.up*(checkDist+size.y));
		
		if(Physics.Raycast(center+(edge*(size.x*transform.right)),-upDir,out hit, checkDist+size.y, mask) && !hit.transform.IsChildOf(transform))
		{
			Vector3 tempNormal = hit.normal;
			float angle = QuickAngle(upDir, tempNormal);
			// A normal facing away from up is flipped, so both sides of a surface count alike.
			// With maxSlope 30, a normal 20 degrees off up is ground and one 45 degrees off is
			// not.
			if(angle > 90)
			{
				tempNormal*=-1;
				angle=180-angle;
			}
			return (angle < maxSlope);
		}
		
		return false;
	}
	
	Vector3 CheckSlope()
	{
		RaycastHit hit1 = new RaycastHit();
		RaycastHit hit2 = new RaycastHit();
		
		bool hitting1 = Physics.Raycast(center+size.x*transform.right*Mathf.Sign(transform.localScale.x), -transform.up, out hit1, 0.1f+size.y, mask);
		bool hitting2 = Physics.Raycast(center-size.x*transform.right*Mathf.Sign(transform.localScale.x), -transform.up, out hit2, 0.1f+size.y, mask);
		
		Vector3 resNorm = upDir;
		
		if(hitting1)
		{
			if(hitting2)
			{
				Vector3 dif = hit1.point-hit2.point;
				Vector3 tempNormal = new Vector3(dif.y, -dif.x, 0);
				float angle = QuickAngle(upDir, tempNormal);
				if(angle > 90)
				{
					tempNormal*=-1;
					angle=180-angle;
				}
				
				// A negative dot product means the front hit lies below the back surface's plane,
				// as when cresting a slope, so the normal straight below the center is used
				// instead.
				if(QuickAngle(hit2.normal, dif) > 90)
				{
					Physics.Raycast(center, -transform.up, out hit2, 1+size.y, mask);
					resNorm = hit2.normal;
				}
				else
				{
					resNorm = tempNormal;
				}
			}
			else
			{
				resNorm = hit1.normal;
			}
		}
		else if(hitting2)
		{
			Physics.Raycast(center, -transform.up, out hit2, 1+size.y, mask);
			resNorm = hit2.normal;
		}
		else
		{
			resNorm = upDir;
		}
		
		// Rotating first makes the snap ray below use the new up.
		transform.rotation=Quaternion.LookRotation(Vector3.forward, resNorm);
		
		RaycastHit hit3 = new RaycastHit();
		
		if(Physics.Raycast(center+size.y*transform.up, -transform.up, out hit3, 4*size.y, mask))
		{
			// This offset puts the center half a height out from the ground along the normal. Half
			// height 0.5, flat ground at y 0 and center at y 0.6 give (0,-0.1,0).
			return (hit3.point+resNorm.normalized*size.y)-center;
		}
		
		return Vector3.zero;
	}
	
	bool CheckMaxSlope()
	{
		RaycastHit hit = new RaycastHit();
		
		Debug.DrawRay(center-transform.up*(size.y-0.1f), transform.right*transform.localScale.x*(size.x+speed*Time.deltaTime), Color.magenta);
		
		// The ray runs forward 0.1 above the bottom and one step past the edge; no hit means the
		// way is clear.
		if(Physics.Raycast(center-transform.up*(size.y-0.1f), transform.right*transform.localScale.x, out hit, size.x+speed*Time.deltaTime, mask))
		{
			Vector3 tempNormal = hit.normal;
			float angle = QuickAngle(upDir, tempNormal);
			if(angle > 90)
			{
				tempNormal*=-1;
				angle=180-angle;
			}
			
			return (angle < maxSlope);
		}
		
		return true;
	}
	
	void SetAnimation()
	{
		if(animation!=null)
		{
			if(breakable==null || breakable.health > 0)
			{
				if(jumping)
				{
					animation.AnimationName="Jump";
					animation.timeScale = 1;
				}
				else if(!isGrounded)
				{
					animation.AnimationName="Fall";
					animation.timeScale = 1;
				}
				else
				{
					animation.AnimationName="Walk";
					animation.timeScale = speed/3;
				}
			}
			else
			{
				animation.timeScale = 1;
			}
		}
	}
	
	static int BoolToInt(bool tempBool)
	{
		if(tempBool)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
	
	float QuickAngle(Vector3 a, Vector3 b)
	{
		return (Mathf.Acos((a.x*b.x+a.y*b.y+a.z*b.z)/(Mathf.Sqrt(a.x*a.x+a.y*a.y+a.z*a.z)*Mathf.Sqrt(b.x*b.x+b.y*b.y+b.z*b.z))))*Mathf.Rad2Deg;	//the scalar of a and b divided by the magnitude of a by the magnitude of b, results in the cosine of the angle between them.  using acos of that result converts it in to an angle
	}
	
	public void SetUp(Vector3 dir, float lerpS = 15)
	{
		upDir = dir.normalized;
		
		// dir is compared before normalizing, so a longer up vector such as (0,2,0) still counts
		// as not up.
		if(dir != Vector3.up)
		{
			upDirReset = 0.1f;
		}
	}
	
	private Vector2 RelVel(Vector3 vel)
	{
		// Assumes a unit upDir: x is measured along the tilted right (upDir.y, -upDir.x), and y
		// along upDir. With upDir (1,0), the velocity (vx,vy) becomes (-vy, vx).
		return new Vector2(vel.x*upDir.y+vel.y*-upDir.x, vel.x*upDir.x+vel.y*upDir.y);
	}
	
	private Vector2 RelVel ()
	{
		return RelVel(rigidbody.velocity);
	}
	
	private Vector3 RelVel (float x, float y)
	{
		return RelVel (new Vector3(x,y,0));
	}
	
	private Vector3 RelToWorld(Vector2 rel)
	{
		// Signed angle of upDir from world up, counterclockwise positive. With upDir (1,0) it is
		// -90, so (1,0) maps to (0,-1), undoing RelVel.
		float angle = (Mathf.Acos(upDir.y/Mathf.Sqrt(upDir.x*upDir.x+upDir.y*upDir.y)))*Mathf.Sign(-upDir.x);
		
		return new Vector3(rel.x*Mathf.Cos(angle)-rel.y*Mathf.Sin(angle),rel.x*Mathf.Sin(angle)+rel.y*Mathf.Cos(angle),0);
	}
	
	private Vector3 RelToWorld(Vector3 rel)
	{
		return RelToWorld(new Vector2(rel.x, rel.y));
	}
	
	private Vector3 RelToWorld(float x, float y)
	{
		return RelToWorld(new Vector2(x, y));
	}
}
