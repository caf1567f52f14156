/*
 * When a Player-tagged object enters this trigger, it passes the auto-scroll flag, speed and
 * direction to the LevelManager found by name at Start. It then destroys itself if triggerOnce is
 * set.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour {
	public bool activateAutoScroll = true;
	public float scrollSpeedOverride;
	public Vector3 scrollDirOverride = Vector3.zero;

	public bool triggerOnce = true;

	private LevelManager levelManager;

	// Use this for initialization
	void Start () {
		levelManager = GameObject.Find ("_LevelManager").GetComponent<LevelManager> ();
		// When IsItCMaster is true, auto-scroll is forced on and any nonzero speed override
		// becomes 3; a zero override stays zero.
		if(GameManager.instance.IsItCMaster()){
			activateAutoScroll = true;
			if(scrollSpeedOverride != 0){
				scrollSpeedOverride = 3.0f;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other){
		if(other.tag == "Player"){
			levelManager.TriggerAutoScroll(activateAutoScroll, scrollSpeedOverride, scrollDirOverride);
			if(triggerOnce){
				Destroy(this.gameObject);
			}
		}
	}

}
