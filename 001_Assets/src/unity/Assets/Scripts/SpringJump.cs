/*
 * Launches players that touch the spring from within maxIncomingAngle of its up axis by
 * overwriting their rigidbody velocity with appliedForce; the stay handlers launch Breakable
 * objects the same way. All three contact handlers share the same angle test and direction choice,
 * turning appliedForce to a new direction while keeping its length. Player contacts also notify
 * MovementController. Update drives a short-lived "bounce" animator flag and counts down
 * soundDelay, which playSound uses to throttle the bounce sound to once per half second.
 */
using UnityEngine;

public class SpringJump : MonoBehaviour {
    public Vector3 appliedForce;
    public bool isInstant;
    public float maxIncomingAngle = 90;
    public float stasisLength = 0;
    public bool useNormal;
    public bool useOrigin;
    public bool useUp;
    public string bounceSound = "Environment/Springboard";
    
    /// <summary>
    /// Stays null when the object has no Animator, and every use checks it first.
    /// </summary>
    private Animator springAnimator;
    private bool wasBouncing;
    private float soundDelay;
	
	// Use this for initialization
	void Start () {
		if (GetComponent<Animator>())
        {
            springAnimator = GetComponent<Animator>();
        }
	}
	
	// Update is called once per frame
	void Update () {
		if (springAnimator != null)
        {
            // The flag set on a bounce survives the next Update and is cleared on the one after,
            // so the animator sees it for at least one frame.
            if (wasBouncing)
            {
                wasBouncing = false;
            }
            else
            {
                springAnimator.SetBool("bounce", false);
            }
        }
        if (soundDelay > 0)
        {
            soundDelay -= Time.deltaTime;
        }
	}

    void OnCollisionEnter(Collision collision) {
        // The angle is measured to the other object's pivot, so with the default of 90 only
        // objects on the up side of the spring pass. The checks run useNormal, then useOrigin,
        // then useUp; with none set, the inspector vector is used unchanged.
        if (isInstant && Vector3.Angle(transform.up, collision.gameObject.transform.position - transform.position) < maxIncomingAngle)
        {
            if (useNormal)
            {
                Vector3 normal = Vector3.zero;
                foreach (ContactPoint col in collision.contacts)
                {
                    normal -= col.normal;
                }
                // appliedForce is rewritten in place and only its magnitude is kept, so later
                // contacts start from the last direction. A zero normal sum normalizes to zero and
                // gives zero velocity.
                appliedForce = normal.normalized * appliedForce.magnitude;
            }
            else if (useOrigin)
            {
                appliedForce = Vector3.Normalize(collision.collider.bounds.center - collider.bounds.center) * appliedForce.magnitude;
            }
            else if (useUp)
            {
                appliedForce = transform.up * appliedForce.magnitude;
            }

            if (collision.gameObject.tag == "Player")
            {
                // Velocity is replaced rather than added to, so the player's incoming speed does
                // not carry into the launch.
                collision.rigidbody.velocity = appliedForce;
                MovementController mc = (MovementController)collision.gameObject.GetComponent(typeof(MovementController));
                mc.Bounce();
                if (stasisLength > 0)
                {
                    mc.LaunchPad(stasisLength);
                }
                playSound();
                if (springAnimator)
                {
                    springAnimator.SetBool("bounce", true);
                }
                wasBouncing = true;
            }
        }
    }

    void OnCollisionStay(Collision collision) {
        if (isInstant && Vector3.Angle(transform.up, collision.gameObject.transform.position - transform.position) < maxIncomingAngle)
        {
            if (useNormal)
            {
                Vector3 normal = Vector3.zero;
                foreach (ContactPoint col in collision.contacts)
                {
                    normal -= col.normal;
                }
                appliedForce = normal.normalized * appliedForce.magnitude;
            }
            else if (useOrigin)
            {
                appliedForce = Vector3.Normalize(collision.collider.bounds.center - collider.bounds.center) * appliedForce.magnitude;
            }
            else if (useUp)
            {
                appliedForce = transform.up * appliedForce.magnitude;
            }

            if (collision.gameObject.tag == "Player")
            {
                // With stasis enabled, stay contacts leave velocity to LaunchPad, and unlike the
                // enter handler this one does not call Bounce.
                if (stasisLength == 0)
                {
                    collision.rigidbody.velocity = appliedForce;
                }
                MovementController mc = (MovementController)collision.gameObject.GetComponent(typeof(MovementController));
                if (stasisLength > 0)
                {
                    mc.LaunchPad(stasisLength);
                }
                playSound();
            }

            if (collision.gameObject.tag == "Breakable")
            {
                collision.rigidbody.velocity = appliedForce;
                playSound();
            }
        }
    }

    void OnTriggerStay(Collider collision) {
        if (isInstant && Vector3.Angle(transform.up, collision.gameObject.transform.position - transform.position) < maxIncomingAngle)
        {
            if (useNormal)
            {
                Vector3 normal = Vector3.zero;
                // A trigger has no contact points, so the direction runs from the root object's
                // collider center to the other collider's center.
                normal = collision.bounds.center - transform.root.collider.bounds.center;
                appliedForce = normal.normalized * appliedForce.magnitude;
            }
            else if (useOrigin)
            {
                appliedForce = Vector3.Normalize(collision.collider.bounds.center - collider.bounds.center) * appliedForce.magnitude;
            }
            else if (useUp)
            {
                appliedForce = transform.up * appliedForce.magnitude;
            }

            if (collision.gameObject.tag == "Player")
            {
                collision.rigidbody.velocity = appliedForce;
                MovementController mc = (MovementController)collision.gameObject.GetComponent(typeof(MovementController));
                if (stasisLength > 0)
                {
                    mc.LaunchPad(stasisLength);
                }
                playSound();
            }

            if (collision.gameObject.tag == "Breakable")
            {
                collision.rigidbody.velocity = appliedForce;
                playSound();
            }
        }
    }

    private void playSound()
    {
        // The 0.5 second delay means repeated stay events play the sound at most about twice a
        // second.
        if (bounceSound != string.Empty && soundDelay <= 0) {
            SoundManager.Play(bounceSound, false, 1f, false);
            soundDelay = 0.5f;
        }
    }
}
