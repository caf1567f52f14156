/*
 * Moves the children of this object through a list of timed movements: linear drift with rotation,
 * or circular, sine and cosine paths laid out from this object's position. Update advances the
 * clock, switches movements and moves helpers without a rigidbody. FixedUpdate moves helpers
 * flagged as having a rigidbody from the same shared state, then shifts player helpers by the last
 * movement of the helper they look at. Nothing moves until no LevelTransition instance exists, and
 * only helpers registered through AddTimeMoveHelper are moved.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One step of the sequence: time is its length in seconds, with 0 turned into infinity in Start,
/// and rotation is in degrees per second about z. linearMovement.direction is applied whatever the
/// function, but the circular, sine and cosine paths then overwrite x and y.
/// </summary>
[System.Serializable]
public class TimeMovement
{
    public float time;
    public float rotation;
    public MovementFunction function;
    public LinearMovement linearMovement;
    public CircularMovement circularMovement;
    public SinCosMovement sinCosMovement;
}

[System.Serializable]
public class LinearMovement 
{
    /// <summary>
    /// Units per second; each frame the child moves by direction times the frame's step.
    /// </summary>
    public Vector3 direction;
}

[System.Serializable]
public class CircularMovement 
{
    /// <summary>
    /// The circle's centre is centrePoint away from the start point, so its radius is centrePoint's
    /// length; speed 10 turns the path by 1 radian per second.
    /// </summary>
    public float speed;
    public Vector3 centrePoint;
}

[System.Serializable]
public class SinCosMovement
{
    /// <summary>
    /// x advances by period units per second of the clock, and y swings by amplitude / 2, so
    /// amplitude 4 gives y between -2 and 2.
    /// </summary>
    public float speed;
    public float amplitude;
    public float period;
}

public class TimeMove : MonoBehaviour {
    /// <summary>
    /// Seconds spent blending direction and rotation between two consecutive linear movements; 0
    /// switches instantly.
    /// </summary>
    public float easeTime;
    public bool makeChild = true;
    public bool loop = true;
    /// <summary>
    /// When set, this mover's clock is copied from the other mover every Update, keeping both in
    /// step.
    /// </summary>
    public TimeMove otherTimeMover;
    public TimeMovement[] movements;

    private List<TimeMoveHelper> timeMoveHelpers = new List<TimeMoveHelper>();
    /// <summary>
    /// Blend progress from 0 to 1 while easing.
    /// </summary>
    private float t;
    private int current = 0;
    private int previous = 0;
    /// <summary>
    /// Length of the current phase: the movement's time, or easeTime while easing.
    /// </summary>
    private float currentTime;
    private Vector3 currentDirection;
    private float currentRotation;
    /// <summary>
    /// Seconds into the current phase; only Update advances it.
    /// </summary>
    private float counter = 0;
    private bool easing = false;
    private Vector3 recordedPos;
    private Vector3 movedSoFar;
    /// <summary>
    /// Start angle in radians of the circular path.
    /// </summary>
    private float angle;
    private bool loadingDone;
    /// <summary>
    /// This frame's step, cut short so the clock never passes currentTime.
    /// </summary>
    private float moveTime = 0;
    private TimeMoveHelper timeMoveHelper;
    private Transform child;
    private Vector3 previousPos;

	// Use this for initialization
	void Start () {
        // Destroy removes only this component and only at the end of the frame, so the rest of
        // Start still runs.
        if (movements.Length == 0)
        {
            Destroy(this);
        }
        movedSoFar = Vector3.zero;
        if (movements != null)
        {            
            foreach (TimeMovement movement in movements)
            {
                if (movement.time == 0)
                {
                    // A movement with time 0 never ends, so the sequence stays on it.
                    movement.time = Mathf.Infinity;
                }
            }

            if (movements.Length > 0)
            {
                currentTime = movements[0].time;
                previous = movements.Length;

                // Find the angle between vectors for circular movement
                angle = Mathf.Deg2Rad * Vector3.Angle(Vector3.down, movements[0].circularMovement.centrePoint);
                // Vector3.Angle is unsigned, so the sign is flipped for centres to the right; then
                // the offset is zero at time 0, e.g. centrePoint (r, 0) gives -90°, and sin and
                // cos give (-r, 0), cancelling the centre.
                if (movements[0].circularMovement.centrePoint.x > 0)
                {
                    angle = -angle;
                }
            }
                
        }
        // Only direct children get a TimeMoveHelper here; this loop variable hides the child
        // field.
        foreach (Transform child in this.transform)
        {
            if (!child.GetComponent<TimeMoveHelper>())
            {
                child.gameObject.AddComponent<TimeMoveHelper>();
            }
        }
    }

    void Update() {
        // loadingDone is set in the else branch, so movement starts on the frame after the
        // transition ends.
        if (loadingDone)
        {
            // Example: currentTime 2, counter 1.95 and deltaTime 0.1 give a step of 0.05, landing
            // exactly on the phase end.
            moveTime = counter + Time.deltaTime > currentTime ? currentTime - counter : Time.deltaTime;
            if (movements != null && movements.Length > 0)
            {
                // While easing, this switch is skipped, so the next movement's own time only
                // starts after the blend ends.
                if (!easing && counter >= currentTime)
                {
                    counter -= currentTime;
                    previous = current;
                    // After the last movement the index wraps to 0; without loop the component
                    // disables itself, but the rest of this frame still runs on movement 0.
                    if (current == movements.Length - 1)
                    {
                        current = 0;
                        if (!loop)
                        {
                            enabled = false;
                        }
                    }
                    else
                    {
                        current++;
                    }
                    
                    // Reset the angle if required
                    if (movements[current].function == MovementFunction.circular)
                    {
                        angle = Mathf.Deg2Rad * Vector3.Angle(Vector3.down, movements[current].circularMovement.centrePoint);
                        if (movements[current].circularMovement.centrePoint.x > 0)
                        {
                            angle = -angle;
                        }
                    }

                    // Easing only happens between two linear movements; other changes are instant.
                    if (easeTime > 0 && movements[previous].function == MovementFunction.linear && movements[current].function == MovementFunction.linear)
                    {
                        easing = true;
                    }
                    // Each helper is told about the switch before any movement is applied this
                    // frame.
                    for (int i = 0; i < timeMoveHelpers.Count; i++)
                    {
                        timeMoveHelpers[i].StartingMovement();
                    }
                }
                else if (easing && counter >= easeTime)
                {
                    counter -= easeTime;
                    easing = false;
                    t = 0;
                }

                if (easing)
                {
                    // Example: easeTime 0.5 and steps of 0.1 raise t by 0.2 per frame, finishing
                    // the blend after five frames.
                    t += moveTime / easeTime;
                    currentTime = easeTime;
                    currentDirection = Vector3.Lerp(movements[previous].linearMovement.direction, movements[current].linearMovement.direction, t);
                    currentRotation = Mathf.Lerp(movements[previous].rotation, movements[current].rotation, t);
                }
                else
                {
                    currentTime = movements[current].time;
                    currentDirection = movements[current].linearMovement.direction;
                    currentRotation = movements[current].rotation;
                }

                // Clamping keeps counter equal to currentTime at the phase end, which the rounding
                // check and the switch on the next frame rely on.
                counter += moveTime;
                if (counter > currentTime)
                {
                    counter = currentTime;
                }
                if (otherTimeMover != null)
                {
                    // This overrides the clamp above, so phase ends follow the other mover's
                    // clock.
                    counter = otherTimeMover.getTime();
                }

                for (int i = 0; i < timeMoveHelpers.Count; i++)
                {
                    timeMoveHelper = timeMoveHelpers[i];
                    child = timeMoveHelper.transform;

                    // Helpers with a rigidbody are moved in FixedUpdate instead.
                    if (!timeMoveHelper.hasRigidbody)
                    {
                        // Recorded before any change, so lastMovement covers this frame's whole
                        // displacement.
                        previousPos = child.position;
                        if (currentDirection.magnitude > 0)
                        {
                            child.position += currentDirection * moveTime;
                        }

                        if (currentRotation != 0)
                        {
                            child.RotateAround(child.position, Vector3.forward, currentRotation * moveTime);
                        }
                        if (counter == currentTime)
                        {
                            // At the end of a phase the Euler angles are rounded to one decimal,
                            // e.g. 89.96 becomes 90.0.
                            child.rotation = Quaternion.Euler(Mathf.Round(child.eulerAngles.x * 10) / 10, Mathf.Round((child.eulerAngles.y) * 10) / 10, Mathf.Round((child.eulerAngles.z) * 10) / 10);
                        }

                        if (movements[current].function == MovementFunction.circular)
                        {
                            // Uses this object's position plus the helper's moved-so-far offset
                            // rather than the child's own, so x and y are set absolutely; the
                            // scale by (1, 1, 0) drops z and the child's z is added back.
                            child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + movements[current].circularMovement.centrePoint + new Vector3((movements[current].circularMovement.centrePoint.magnitude * Mathf.Sin(angle + (counter * movements[current].circularMovement.speed / 10))), (movements[current].circularMovement.centrePoint.magnitude * Mathf.Cos(angle + (counter * movements[current].circularMovement.speed / 10))), 0), Vector3.right + Vector3.up) + Vector3.forward * child.position.z;
                        }
                        else if (movements[current].function == MovementFunction.sin)
                        {
                            // At time 0 the sine path starts on this object's position; x grows by
                            // period per second.
                            child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Sin(counter * movements[current].sinCosMovement.speed / 10) / 2, 0), Vector3.right + Vector3.up) + Vector3.forward * child.position.z;
                        }
                        else if (movements[current].function == MovementFunction.cos)
                        {
                            // Unlike the sine path, the cosine path starts amplitude / 2 above its
                            // base.
                            child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Cos(counter * movements[current].sinCosMovement.speed / 10) / 2, 0), Vector3.right + Vector3.up) + Vector3.forward * child.position.z;
                        }
                        // Read in FixedUpdate by player helpers that look at this one.
                        timeMoveHelper.lastMovement = child.position - previousPos;
                    }
                }
            }
        }
        else
        {
            loadingDone = LevelTransition.instance == null;
        }
	}

    void FixedUpdate()
    {
        if (loadingDone)
        {
            // Uses the clock and movement Update last set; this method never advances counter or
            // switches movements.
            moveTime = counter + Time.fixedDeltaTime > currentTime ? currentTime - counter : Time.fixedDeltaTime;
            if (movements != null && movements.Length > 0)
            {
                for (int i = 0; i < timeMoveHelpers.Count; i++)
                {
                    timeMoveHelper = timeMoveHelpers[i];
                    child = timeMoveHelper.transform;

                    if (timeMoveHelper.hasRigidbody)
                    {
                        if (currentDirection.magnitude > 0)
                        {
                            child.position = child.position + (currentDirection * moveTime);
                        }
                        // Player helpers get the linear step only, with no rotation or path
                        // repositioning.
                        if (!timeMoveHelper.isPlayer)
                        {
                            if (currentRotation != 0)
                            {
                                child.RotateAround(child.position, Vector3.forward, currentRotation * moveTime);
                            }
                            if (counter == currentTime)
                            {
                                child.rotation = Quaternion.Euler(Mathf.Round(child.eulerAngles.x * 10) / 10, Mathf.Round((child.eulerAngles.y) * 10) / 10, Mathf.Round((child.eulerAngles.z) * 10) / 10);
                            }

                            // Taken after the linear step and rotation, so here lastMovement holds
                            // only the path repositioning.
                            previousPos = child.position;

                            if (movements[current].function == MovementFunction.circular)
                            {
                                child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + movements[current].circularMovement.centrePoint + new Vector3((movements[current].circularMovement.centrePoint.magnitude * Mathf.Sin(angle + (counter * movements[current].circularMovement.speed / 10))), (movements[current].circularMovement.centrePoint.magnitude * Mathf.Cos(angle + (counter * movements[current].circularMovement.speed / 10))), 0), Vector3.right + Vector3.up) + Vector3.forward * child.position.z;
                            }
                            else if (movements[current].function == MovementFunction.sin)
                            {
                                child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Sin(counter * movements[current].sinCosMovement.speed / 10) / 2, 0), Vector3.right + Vector3.up) + Vector3.forward * child.position.z;
                            }
                            else if (movements[current].function == MovementFunction.cos)
                            {
                                child.position = Vector3.Scale(transform.position + timeMoveHelper.getMovedSoFar() + new Vector3(counter * movements[current].sinCosMovement.period, movements[current].sinCosMovement.amplitude * Mathf.Cos(counter * movements[current].sinCosMovement.speed / 10) / 2, 0), Vector3.right + Vector3.up) + Vector3.forward * child.position.z;
                            }
                            timeMoveHelper.lastMovement = child.position - previousPos;
                        }
                    }
                }

                // A second pass, so each player follows its target after all rigidbody helpers
                // have moved this step.
                for (int i = 0; i < timeMoveHelpers.Count; i++)
                {
                    timeMoveHelper = timeMoveHelpers[i];
                    child = timeMoveHelper.transform;                    

                    if (timeMoveHelper.isPlayer && timeMoveHelper.playerLookAt)
                    {
                        child.position += timeMoveHelper.playerLookAt.lastMovement;
                    }
                }
            }
        }
        else
        {
            loadingDone = LevelTransition.instance == null;
        }
    }

    public Vector3 getMovedSoFar()
    {
        return movedSoFar;
    }

    /// <summary>
    /// Returns the current position, which changes if this object itself moves.
    /// </summary>
    public Vector3 getOriginalPosition()
    {
        return transform.position;
    }

    /// <summary>
    /// The clock read by other movers that follow this one.
    /// </summary>
    public float getTime()
    {
        return counter;
    }

    /// <summary>
    /// Helpers are moved only after registering here; the list keeps duplicates if one is added
    /// twice.
    /// </summary>
    public void AddTimeMoveHelper(TimeMoveHelper newTimeMoveHelper) {
        timeMoveHelpers.Add(newTimeMoveHelper);
    }

    /// <summary>
    /// Removing a helper that is not registered has no effect.
    /// </summary>
    public void RemoveTimeMoveHelper(TimeMoveHelper oldTimeMoveHelper) {
        timeMoveHelpers.Remove(oldTimeMoveHelper);
    }
}
