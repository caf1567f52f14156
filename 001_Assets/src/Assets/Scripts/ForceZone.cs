/*
 * Pushes rigidbodies that stay inside the zone's combined collider bounds with a fixed force, at
 * most once per player per physics step. It can also realign players or push bombs. OnTriggerStay
 * checks the bounds, pushes the player and flags it, and FixedUpdate clears the flags before the
 * next step's callbacks. UpdateStats counts the time local players spend inside.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (Collider))]
public class ForceZone : MonoBehaviour
{
    public Vector2 force = Vector2.zero;
    public ForceMode forceMode = ForceMode.Acceleration;
    public bool alignPlayer = false;
    /// <summary>
    /// Adds -Physics.gravity to each push; with ForceMode.Acceleration this cancels gravity.
    /// </summary>
    public bool overRideGravity = false;
    public float circleForce = 0;

    private MovementController tempPlayer;

    private bool[] playerCheck = new bool[9];
    private List<Rigidbody> zoneContainer = new List<Rigidbody>();

    private bool isCircle;
    private Collider[] colliderList;

    private Bounds bounds;

    private bool bombCheck;
    
    // Use this for initialization
    void Start()
    {
        isCircle = (gameObject.GetComponent<SphereCollider>() != null);
        colliderList = gameObject.GetComponents<Collider>();

        bounds = colliderList[0].bounds;
        for (int i = 1; i < colliderList.Length; i++)
        {
            bounds.Encapsulate(colliderList[i].bounds);
        }

        for(int i = 0; i < 9; i++)
        {
            playerCheck[i] = false;
        }

        if(renderer.material.shader.name == "Custom/ForceZone")
        {
            renderer.material.SetVector("_ObjScale", new Vector4(transform.lossyScale.x, transform.lossyScale.y, 0, 0));
        }
    }

    // Update is called once per frame
    void Update()
    {
        Debug.DrawRay(transform.position, (Vector3)force / 20);

        bounds = colliderList[0].bounds;
        for (int i = 1; i < colliderList.Length; i++)
        {
            bounds.Encapsulate(colliderList[i].bounds);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (Time.deltaTime > 0.01f && other.rigidbody != null)
        {
			// Uses the other object's x and y with the zone's own z, so depth differences cannot
			// keep it out of the box.
			if (bounds.Contains(Vector3.Scale(other.transform.position, Vector3.right+Vector3.up) + transform.position.z*Vector3.forward))
			{
				// A zone with several colliders gets one callback per collider, and the
				// playerCheck flag stops a player receiving the force more than once in the same
				// step.
				tempPlayer = other.gameObject.GetComponent<MovementController>();

				//if other gameobject is a player and was not checked before
				if (tempPlayer != null && tempPlayer.playerNum < 9 && !playerCheck[tempPlayer.playerNum])
				{
					//apply normal force on other
					other.rigidbody.AddForce((Vector3)force + (overRideGravity ? -Physics.gravity : Vector3.zero), forceMode);

					//set val so that other will no longer check this zone
					playerCheck[tempPlayer.playerNum] = true;

					if (alignPlayer)
					{
						tempPlayer.SetUp(-force, 30);
					}
					else
					{
						tempPlayer.SetForce(0.04f);
					}

					Debug.DrawRay(other.transform.position, Vector3.down);

					if (!tempPlayer.GetIsRemote())
					{
						UpdateStats();
					}
				}

				if (alignPlayer)
				{
					// Bombs are not tracked in playerCheck, so a bomb is pushed on every callback
					// from every collider of the zone.
					Bomb bomb = other.gameObject.GetComponent<Bomb>();
					if(bomb != null)
					{
						//apply normal force on other
						other.rigidbody.AddForce((Vector3)force + (overRideGravity ? -Physics.gravity : Vector3.zero), forceMode);
						
						bombCheck = true;
					}
				}
			}
        }
    }

	float timeTracker = 0;

    void FixedUpdate ()
    {
        //reset all checks for players to false
        for (int i = 0; i < 9; i++)
        {
            // FixedUpdate runs before the step's trigger callbacks, so clearing the flags here
            // allows one push per player per step.
            playerCheck[i] = false;
        }

		bombCheck = false;
    }

    void UpdateStats ()
    {
        // All local players in the zone share one tracker. At 0.02 s per call, the 51st call
        // reaches 1.02, which adds one second to the stat and keeps 0.02.
        timeTracker += Time.deltaTime;

        if(timeTracker > 1)
        {
            timeTracker--;
            if(alignPlayer)
            {
                StatTracker.ModStat("purpleTime", 1);
            }
            else
            {
                StatTracker.ModStat("yellowTime", 1);
            }
        }
    }
}
