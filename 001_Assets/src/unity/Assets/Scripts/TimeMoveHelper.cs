/*
 * Tracks how far an object riding on a TimeMove-driven parent has moved from that parent chain's
 * original position, where the parent is either the TimeMove itself or another helper. Start reads
 * the offset from the parent to seed movedSoFar and registers with the root TimeMove; OnDestroy
 * undoes that registration. A helper with no parent removes itself at once.
 */
using UnityEngine;

public class TimeMoveHelper : MonoBehaviour {

    public Vector3 lastMovement;
    public TimeMoveHelper playerLookAt;
    public bool hasRigidbody;
    public bool isPlayer;

    private GameObject parent;
    private Vector3 movedSoFar;
    private int counter;
    private TimeMove originalTimeMove;
	// Use this for initialization
	void Start () {
        hasRigidbody = this.gameObject.rigidbody != null;
        if (transform.parent)
        {
            parent = transform.parent.gameObject;
        }

        if (parent != null)
        {
            // Only x and y are kept; the z part of the offset is dropped.
            Vector3 posRelativeToMovingParent = new Vector3(transform.position.x - transform.parent.position.x, transform.position.y - transform.parent.position.y, 0);
            if (this.gameObject.tag == "Player")
            {
                isPlayer = true;
                if (posRelativeToMovingParent.y < transform.localScale.y / 2)
                {
                    // A player sitting lower than half its scale height above the parent is lifted
                    // to exactly half: a scale y of 2 and an offset of 0.4 give an offset of 1.
                    posRelativeToMovingParent += new Vector3(0, (transform.localScale.y/2) - posRelativeToMovingParent.y, 0);
                }
            }

            if (parent.GetComponent<TimeMove>() != null)
            {
                movedSoFar = parent.GetComponent<TimeMove>().getMovedSoFar() + posRelativeToMovingParent;
            }
            else if (parent.GetComponent<TimeMoveHelper>() != null)
            {
                // Through a helper parent, the full 3D offset is used without the player
                // adjustment.
                movedSoFar = parent.GetComponent<TimeMoveHelper>().getMovedSoFar() + transform.position - transform.parent.position;
            }
            originalTimeMove = OriginalTimeMove();
            if (originalTimeMove)
            {
                originalTimeMove.AddTimeMoveHelper(this);
            }
        }
        else
        {
            Destroy(this);
        }
	}

    void Update() {
        if (isPlayer)
        {
            if (transform.parent == null || (transform.parent.gameObject.GetComponent<TimeMove>() == null && transform.parent.gameObject.GetComponent<TimeMoveHelper>() == null))
            {
                counter++;
                // Counts frames without a moving parent over the component's whole life, never
                // resetting, and removes the helper on the sixth such frame.
                if (counter > 5)
                {
                    Destroy(this);
                }
            }
        }
    }

    void OnDestroy() {
        if (originalTimeMove)
        {
            originalTimeMove.RemoveTimeMoveHelper(this);
        }
    }

    public void StartingMovement() {
        movedSoFar = transform.position - getOriginalPosition();
    }

    public Vector3 getMovedSoFar() {
        return movedSoFar;
    }

    public Vector3 getOriginalPosition()
    {
        // Walks up the parent chain to the TimeMove, so the parent must carry either a TimeMove or
        // a TimeMoveHelper.
        if (parent.GetComponent<TimeMove>())
        {
            return parent.GetComponent<TimeMove>().getOriginalPosition();
        }
        else 
        {
            return parent.GetComponent<TimeMoveHelper>().getOriginalPosition();
        }
    }

    public TimeMove OriginalTimeMove() {
        if (parent)
        {
            if (parent.GetComponent<TimeMove>())
            {
                return parent.GetComponent<TimeMove>();
            }
            else
            {
                return parent.GetComponent<TimeMoveHelper>().OriginalTimeMove();
            }
        }
        return null;
    }
}
