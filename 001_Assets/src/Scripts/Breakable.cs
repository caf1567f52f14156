using UnityEngine;
using System.Collections;

public class Breakable : MonoBehaviour
{

    public bool active = true; //Tells whether the object is active to be hit
    public int health = 1; //Amount of hits the object can take before breaking
    public float invulnTime = 0.5f; //How long it will stay invulnerable after being hit
    public float startInvuln = 0f; //How long you will start invulnerable
    public Vector3 forceOverride = Vector3.zero; //If you want this to bounce
    public string onlyAffectedBy = string.Empty; // Which ones affect it
    public GameObject[] destroyAlso = new GameObject[0]; //Any additional gameobjects to destroy at the same time
    public GameObject[] spawnOnDeath = new GameObject[0]; //Additional objects that will spawn as if we died
    public bool triggerHit = true; //Whether or not to count stats for hitting a boss
    public bool useBossDeath = true; //Whether to defer to boss kill function or not
    public bool hitFromAbove = false; //If this object should bounce the player when they hit it from the correct angle
    public float aboveAngle = 45f; //The angle that determines whether the player is considered to hit it from above (in degrees)
    public bool justBounce = false; //If we just want it to bounce and not do damage
    public float bounceForce = 0f; //How far we bounce the player off of this
    public string bounceSound = string.Empty; //Sound to play when we bounce
    public string killSound = string.Empty; //Sound to play when we are killed
    public string hitSound = string.Empty;
    public GameObject hitEffect;
    public bool isCounted = false; //Whether or not we count towards a podium
    public Chaser chaser; //If this object has a chaser, it can wait if we are on top of it
    public float waitOnHit = 0f; //How long it will wait each hit
    public SkeletonAnimation animation;
    public Vector3 upDir = Vector3.up;
    public Renderer targetRenderer;
    public Color forceColor = Color.clear;

    private int networkNum = -1;
    private Counter counter;
    private float invulnTimer = 0f;
    private float flickerTimer = 0f;
    private HitPlayer hitPlayer;
    public float flickerSpeed = 0.1f;
    private NetworkAide networkAide;
    public Boss boss;

    // Use this for initialization
    void Start()
    {
        if (startInvuln > 0f)
        {
            invulnTimer = startInvuln;
        }
        hitPlayer = gameObject.GetComponent<HitPlayer>();
        if(isCounted)
        {
            counter = FindObjectOfType<Counter>();
            if(counter == null)
            {
                isCounted = false;
            }
        }
        if(targetRenderer == null)
        {
            targetRenderer = renderer;
        }
        if(forceColor != Color.clear)
        {
            SetColor();
        }
        if(waitOnHit > 0 && chaser == null)
        {
            chaser = gameObject.GetComponent<Chaser>();
            if(chaser == null)
            {
                waitOnHit = 0;
            }
        }
        if(boss == null)
        {
            boss = gameObject.GetComponent<Boss>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (invulnTimer > 0f && health > 0)
        {
            invulnTimer -= Time.deltaTime;
            flickerTimer -= Time.deltaTime;
            if (flickerTimer <= 0 && flickerSpeed > 0)
            {
                flickerTimer = flickerSpeed;
                if (targetRenderer != null)
                {
                    targetRenderer.enabled = !targetRenderer.enabled;
                }
            }
            if (invulnTimer <= 0 && targetRenderer != null)
            {
                targetRenderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Gets hit by an attack
    /// </summary>
    /// <param name="damage">The amount of damage done</param>
    /// <param name="type">The type of attack damaging (if applicable)</param>
    /// <returns>False if it did NOT hit, True if it DID hit</returns>
    public bool Hit(int damage = 1, int type = -1, int player = 0, bool commandFromAide = false)
    {
        if(NetworkManager.instance && !commandFromAide && networkAide != null)
        {
            networkAide.SendBreakRPC(networkNum, damage, type, player);
        }
        if (active)
        {
            if (invulnTimer <= 0 && CheckType(type))
            {
                health -= damage;
                if (hitSound != string.Empty)
                {
                    SoundManager.Play(hitSound);
                }
                if(boss != null)
                {
                    boss.NextSet(true, triggerHit);
                }
                if (rigidbody != null && forceOverride != Vector3.zero)
                {
                    rigidbody.velocity = forceOverride;
                }
                invulnTimer = invulnTime;
                if(hitEffect != null)
                {
                    Instantiate(hitEffect, collider.bounds.center, Quaternion.identity);
                }
                if (health <= 0)
                {
                    if (boss != null && useBossDeath)
                    {
                        StartCoroutine(boss.Kill());
                    }
                    else
                    {
                        if (killSound != string.Empty)
                        {
                            SoundManager.Play(killSound);
                        }
                        StartCoroutine(Kill(player));
                    }
                }
                if(hitPlayer != null)
                {
                    hitPlayer.ForceCooldown(invulnTime);
                }
                if(waitOnHit > 0 && chaser != null)
                {
                    chaser.waitTimer = waitOnHit;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Destroys our object and also destroys anything we wanted alongside of it
    /// </summary>
    /// <returns></returns>
    public IEnumerator Kill(int player = 0)
    {
        TimeMove tempTimeMove = transform.root.gameObject.GetComponent<TimeMove>();
        if (tempTimeMove != null)
        {
            tempTimeMove.enabled = false;
        }
        for (int i = 0; i < destroyAlso.Length; i++)
        {
            if (destroyAlso[i] != null)
            {
                Destroy(destroyAlso[i]);
            }
        }
        for (int i = 0; i < spawnOnDeath.Length; i++)
        {
            if (spawnOnDeath[i] != null)
            {
                Instantiate(spawnOnDeath[i], collider.bounds.center, Quaternion.identity);
            }
        }
        if(isCounted)
        {
            counter.ModCount(1, player);
        }
        if (animation != null)
        {
            StatTracker.ModStat("numKills", 1);
            animation.AnimationName = "Death";
            collider.enabled = false;
            yield return new WaitForSeconds(1f);
        }
		else if(NetworkManager.playersIControl[player])
		{
			StatTracker.ModStat("numBreakables", 1);
		}
        Destroy(gameObject);
    }

    /// <summary>
    /// Returns whether the attack is available against a shield
    /// </summary>
    /// <param name="target">The target that is attacking</param>
    /// <returns>True if can attack, false if blocks</returns>
    private bool CheckShield(GameObject target)
    {
        HitPlayer[] family = GetComponentsInChildren<HitPlayer>();
        foreach (HitPlayer shieldy in family)
        {
            if (shieldy.isShield && shieldy.shieldActive)
            {
                if (Vector3.Angle(shieldy.collider.bounds.center - collider.bounds.center, target.collider.bounds.center - collider.bounds.center) < shieldy.shieldAngle)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Checks to see if something can hit us
    /// </summary>
    /// <param name="type">The type of attack being done</param>
    /// <returns></returns>
    private bool CheckType(int type)
    {
        if (onlyAffectedBy == string.Empty || type < 0 || type > 5)
        {
            return true;
        }
        return onlyAffectedBy.Contains(string.Empty + type);
    }
    
    /// <summary>
    /// Forces a color change
    /// </summary>
    private void SetColor()
    {
        SkeletonAnimation tempAnimation = targetRenderer.GetComponent<SkeletonAnimation>();
        tempAnimation.skeleton.R = forceColor.r;
        tempAnimation.skeleton.G = forceColor.g;
        tempAnimation.skeleton.B = forceColor.b;
        tempAnimation.skeleton.A = forceColor.a;
    }

    /// <summary>
    /// Springs us in the air if we land on top of a bouncy object
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnter(Collider other)
    {
        if (active)
        {
            if (other.tag == "Player")
            {
                if (hitFromAbove)
                {
                    if (Vector3.Angle(upDir, other.transform.position - transform.position) <= aboveAngle)
                    {
                        if (invulnTimer <= 0)
                        {
                            MovementController controls = other.gameObject.GetComponent<MovementController>();
                            if (CheckShield(other.gameObject) && !controls.getStunned() && !controls.GetBoosting())
                            {                              
                                if (!justBounce)
                                {
                                    Hit(1, -1, controls.playerNum);
                                }
                                else if (hitPlayer != null)
                                {
                                    hitPlayer.ForceCooldown(hitPlayer.hitCooldown);
                                }
                                other.rigidbody.velocity = controls.RelToWorld(controls.RelVel().x, bounceForce);
                                if (bounceSound != string.Empty)
                                {
                                    SoundManager.Play(bounceSound);
                                }
                                other.gameObject.GetComponent<MovementController>().ResetJumps();
                            }
                        }
                    }
                }
            }
        }
    }

    public void PrepareNetwork(int newNum, NetworkAide newAide)
    {
        networkNum = newNum;
        networkAide = newAide;
    }
}
