/*
 * Lowers a target object while at least one Player-tagged collider is inside this trigger, and
 * raises it back to its starting height once none are. Trigger events keep a head count and a slot
 * per player keyed by MovementController.playerNum. Update moves the target and also clears slots
 * whose player object was destroyed without an exit event.
 */
using UnityEngine;

public class SinkOnWeight : MonoBehaviour {

    public float downSpeed;
    public float upSpeed;
    public GameObject target;

    private int playersIn;
    private bool weight;
    private Vector3 originalPosition;
    /// <summary>
    /// Indexed by playerNum, so player numbers must lie between 0 and 8.
    /// </summary>
    private GameObject[] playerObjects = new GameObject[9];
    private bool[] playerShouldBeThere = new bool[9];

    // Use this for initialization
    void Start()
    {
        originalPosition = target.transform.position;
    }
	
	// Update is called once per frame
	void Update () {
        if (weight)
        {
            // Speeds are divided by 100 each frame, so a downSpeed of 5 moves 0.05 units per
            // frame, which ties the speed to frame rate.
            target.transform.position += new Vector3(0, -downSpeed / 100, 0);
        }
        else if (target.transform.position.y < originalPosition.y)
        {
            target.transform.position += new Vector3(0, upSpeed / 100, 0);
            if (target.transform.position.y > originalPosition.y)
            {
                // Snaps back to the start when the last step overshoots, so the target never ends
                // above it.
                target.transform.position = originalPosition;
            }
        }

        for (int i = 0; i < playerShouldBeThere.Length; i++)
        {
            // A destroyed player compares equal to null in Unity and fires no OnTriggerExit, so
            // its count is released here.
            if (playerShouldBeThere[i] && playerObjects[i] == null)
            {
                playerShouldBeThere[i] = false;
                playersIn--;
                if (playersIn == 0)
                {
                    weight = false;
                }
            }
        }
	}

	void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player")
        {
            if (playersIn == 0)
            {
                weight = true;
            }
            playersIn++;
            int pNum = other.GetComponent<MovementController>().playerNum;
            playerObjects[pNum] = other.gameObject;
            playerShouldBeThere[pNum] = true;
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.gameObject.tag == "Player")
        {
            playersIn--;
            if (playersIn == 0)
            {
                weight = false;
            }
            int pNum = other.GetComponent<MovementController>().playerNum;
            playerObjects[pNum] = null;
            playerShouldBeThere[pNum] = false;
        }
    }
}
