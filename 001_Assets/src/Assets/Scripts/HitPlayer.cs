/*
 * Stuns or kills players that touch this object's trigger or collider, and can also damage
 * Breakable objects, with one shared cooldown. Contact callbacks start Hit, which waits two
 * physics steps and rechecks the cooldown and CheckShield. It then calls the player's Hit or Kill,
 * restarts the cooldown, and may pause a Chaser and spawn a particle. Shield children mirror their
 * Platform's active state.
 */
using UnityEngine;
using System.Collections;

public class HitPlayer : MonoBehaviour
{
	public bool killPlayer = false;
	public bool stunPlayer = true;
	public float stunForce = 0;
	public float stunTime = 1.0f;
	public Vector2 stunDir = Vector2.right;
	public bool dirIsNormal = false;
	public bool directional = true;
	public bool resetJumps = false;
	public bool damageBreakable = false;
	public float hitCooldown = 0.1f;
	public float waitOnHit = 0.0f;
	public bool disabled = false;
	public GameObject hitParticle;
	public bool isShield = false;
	public float shieldAngle = 180;
	public bool shieldActive = false;
	
	public Chaser chaser;
	
	private float cooldownTimer = 0;
	
	private Platform platform;
	
	// Use this for initialization
	void Start ()
	{
		// Stun takes precedence: if both are set, only the stun remains.
		if(stunPlayer && killPlayer)
		{
			killPlayer = false;
		}
		
		if(isShield)
		{
			platform = gameObject.GetComponent<Platform>();
			if(platform == null)
			{
				isShield = false;
			}
		}
		
		if(waitOnHit>0)
		{
			if(chaser == null)
			{
				chaser = gameObject.GetComponent<Chaser>();
				if(chaser==null)
				{
					waitOnHit = 0;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(cooldownTimer > 0)
		{
			cooldownTimer -= Time.deltaTime;
		}
		
		if(isShield)
		{
			shieldActive = platform.GetActive();
		}
	}
	
	public void ForceCooldown (float forceTime)
	{
		cooldownTimer = forceTime;
	}
	
	IEnumerator Hit (MovementController player)
	{
		// Each contact in a step starts its own coroutine. They resume together, and the first
		// landed hit sets the cooldown, so the rest fail the recheck.
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		if(cooldownTimer <= 0 && player && CheckShield(player.gameObject))
		{
			bool hitting = false;
			
			if(dirIsNormal)
			{
				Collider tempCollider = collider;
				Transform tempTransform = transform;
				
				// Climbs while each parent has a collider and aims from the topmost such
				// collider's center to the player's center; z is dropped when the result is stored
				// in the Vector2.
				while(tempTransform.parent!=null && tempTransform.parent.collider!=null)
				{
					tempTransform = tempTransform.parent;
					tempCollider=tempTransform.collider;
				}
				
				stunDir = player.collider.bounds.center-tempCollider.bounds.center;
			}
			if(stunPlayer)
			{
				if(directional)
				{
					hitting = player.Hit(stunTime,Vector2.Scale(stunDir.normalized*stunForce, new Vector2(Mathf.Sign(transform.localScale.x),1)), -4, false, false);
				}
				else
				{
					// Pushes away from this object horizontally. stunDir (1,1) with stunForce 10
					// becomes (7.07, 7.07), mirrored to (-7.07, 7.07) when the player is on the
					// left.
					hitting = player.Hit(stunTime,Vector2.Scale(stunDir.normalized*stunForce, new Vector2(Mathf.Sign(player.transform.position.x-transform.position.x),1)), -4, false, false);
				}
				if(resetJumps)
				{
					player.ResetJumps(false);
				}
			}
			if(killPlayer)
			{
				player.Kill(player.transform.position, 0, false, false, false, false, false);
			}
			// The cooldown restarts only when the player accepted the hit or was killed.
			if(hitting || killPlayer)
			{
				cooldownTimer = hitCooldown;
				
				if(waitOnHit > 0 && chaser!=null)
				{
					chaser.waitTimer = waitOnHit;
				}
				
				if(hitParticle!=null)
				{
					// Spawns at the midpoint, moved 5.5 toward negative z and jittered up to half
					// a unit in x and y.
					Instantiate(hitParticle, ((player.transform.position+transform.position)/2 - 5.5f*Vector3.forward + Vector3.right*Random.Range(-0.5f, 0.5f) + Vector3.up*Random.Range(-0.5f, 0.5f)), Quaternion.identity);
				}
			}
		}
	}
	
	bool CheckShield(GameObject target)
	{
		HitPlayer[] hitPlayerList = GetComponentsInChildren<HitPlayer>();
		for(int i = 0; i < hitPlayerList.Length; i++)
		{
			if(hitPlayerList[i].gameObject != gameObject)
			{
				if(hitPlayerList[i].isShield && hitPlayerList[i].shieldActive)
				{
					// GetComponentsInChildren includes this component, hence the skip. An active
					// shield blocks when the target's direction lies within shieldAngle of the
					// shield's direction; the default of 180 blocks every direction except the
					// exactly opposite one.
					if(Vector3.Angle(hitPlayerList[i].collider.bounds.center-collider.bounds.center, target.collider.bounds.center-collider.bounds.center) < hitPlayerList[i].shieldAngle)
					{
						return false;
					}
				}
			}
		}
			
		return true;
	}
	
	void OnTriggerStay (Collider other)
	{
		if(Time.timeScale > 0)
		{
			if(other.tag == "Player" && cooldownTimer <= 0)
			{
				StartCoroutine(Hit(other.gameObject.GetComponent<MovementController>()));
			}
			
			if(damageBreakable)
			{
				if(other.tag == "Breakable" && cooldownTimer <= 0)
				{
					Breakable tempBreakable = other.gameObject.GetComponent<Breakable>();
					if(tempBreakable!=null)
					{
						tempBreakable.Hit();
						// Breakables are hit immediately, and the same cooldown then also holds
						// off player hits.
						cooldownTimer = hitCooldown;
					}
				}
			}
		}
	}
	
	void OnCollisionStay (Collision other)
	{
		if(Time.timeScale > 0)
		{
			if(other.gameObject.tag == "Player" && cooldownTimer <= 0)
			{
				StartCoroutine(Hit(other.gameObject.GetComponent<MovementController>()));
			}
			
			if(damageBreakable)
			{
				if(other.gameObject.tag == "Breakable" && cooldownTimer <= 0)
				{
					Breakable tempBreakable = other.gameObject.GetComponent<Breakable>();
					if(tempBreakable!=null)
					{
						tempBreakable.Hit();
						cooldownTimer = hitCooldown;
					}
				}
			}
		}
	}
}
