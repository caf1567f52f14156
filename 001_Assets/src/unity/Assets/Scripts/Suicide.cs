/*
 * Destroys its own game object a set number of seconds after any level transition has finished,
 * unless a roll in Start spares it. Before destruction it can spawn an object at its position, and
 * it detaches every child carrying a MovementController so those children survive.
 */
using UnityEngine;

public class Suicide : MonoBehaviour {

    public float seconds = 0;
	public float chanceOfDying = 1;
    public GameObject spawnObjectOnDeath;

    private bool saved;
    private bool started;
    private float counter = 0;
	
	// Use this for initialization
	void Start () {
		// Random.value lies in 0..1, so a chanceOfDying of 1 never spares the object, and 0.3
		// spares it about 70% of the time.
		if (Random.value > chanceOfDying)
        {
            saved = true;
        }
        started = true;
	}
	
	// Update is called once per frame
	void Update () {
        if (LevelTransition.instance == null && started && !saved)
        {
            counter += Time.deltaTime;
            // The countdown only runs while no LevelTransition instance exists, so time spent
            // loading does not count.
            if (counter > seconds)
            {
                if (spawnObjectOnDeath) {
                    Instantiate(spawnObjectOnDeath, transform.position, Quaternion.identity);
                }
                foreach (MovementController pc in this.GetComponentsInChildren<MovementController>())
                {
                    pc.transform.parent = null;
                }
                Destroy(this.gameObject);
            }
        }
	}
}
