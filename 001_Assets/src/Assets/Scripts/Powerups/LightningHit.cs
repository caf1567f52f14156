/*
 * On spawn, casts 101 rays forward down a vertical strip to find players. Each player found is
 * stunned once, has its meshes hidden and gets an electrified effect attached, which destroys
 * itself after the stun length.
 */
using UnityEngine;

public class LightningHit : MonoBehaviour {
	
	public float height = 4.5f;
	
	private bool[] playersHit = new bool[9];
	
	// Use this for initialization
	void Start () {
		PowerupsController powerupsController = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
		SoundManager.Play("Powerup/LightningStrike", false, -0.1f);
		for (int i = 0; i < 101; i++) {
			RaycastHit hit;
			// Ray y runs from position.y + 2·height down to position.y − 6·height in 0.08·height
			// steps, e.g. +9 to −27 for height 4.5. Ray x falls randomly between x−1 and x.
			if (Physics.Raycast(new Vector3(transform.position.x - 1 + Random.value, transform.position.y + height * (-i * 2f/25f + 2), -1.1f), Vector3.forward, out hit)) {
				if (hit.collider.gameObject.tag == "Player") {
					GameObject player = hit.collider.gameObject;
					int playerNum = player.GetComponent<MovementController>().playerNum;
					// Several rays can hit the same player, so this flag applies the effect only
					// once.
					if (!playersHit[playerNum]) {
						playersHit[playerNum] = true;
						
						player.GetComponent<MovementController>().stun(powerupsController.lightningSeconds, true);
						
						foreach (MeshRenderer r in player.transform.GetComponentsInChildren<MeshRenderer>()) {
							r.enabled = false;
						}
					
						GameObject electrifiedObject = GameManager.instance.GetComponent<CostumesManager>().GetCostume(playerNum).femaleSkeleton ? powerupsController.electrifiedValObject : powerupsController.electrifiedHueObject;
						GameObject lightning = (GameObject) Instantiate(electrifiedObject, player.transform.position + new Vector3(0.15f, 0.15f, -8.5f), Quaternion.identity);
						lightning.transform.parent = player.transform;
					
						// The effect is mirrored and shifted left for players facing right.
						if (player.GetComponent<MovementController>().IsLookingRight()) {
							lightning.transform.localScale += new Vector3(-lightning.transform.localScale.x * 2, 0, 0);
							lightning.transform.position += new Vector3(-0.3f, 0, 0);
						}
					
						Suicide suicide = (Suicide) lightning.AddComponent("Suicide");
						suicide.seconds = powerupsController.lightningSeconds;
					}
				}
			}
		}
	}
}
