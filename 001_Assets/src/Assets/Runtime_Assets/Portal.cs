/*
 * Teleports players and enemies standing in a trigger to an exit object whenever the portal's
 * colour, held by a Platform on the same object, differs from the background plane behind it.
 * Trigger callbacks keep the list of objects inside, and Update sends all of them through at once
 * when the colours differ, then empties the list. Particle emission on both ends is on while the
 * colours differ and off while they match. In game mode 4 the Platform components are removed and
 * both sprites turn white.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal : MonoBehaviour {
	public GameObject exit;
	public GameObject particle;

	GameObject entryParticle;
	GameObject exitParticle;

	List<GameObject> objectsIn = new List<GameObject>();

	int currentColour;
	Platform myPlatform;

	LayerMask mask;

	bool particlesActive = true;
	List<ParticleSystem> particleEffects = new List<ParticleSystem>();

	Color spriteColor = Color.white;

	/// <summary>
	/// In mode 4 the background raycast is skipped, so currentColour keeps its default of 0.
	/// </summary>
	void Start() {
		mask = 1 << LayerMask.NameToLayer("BackPlane");
		myPlatform = GetComponent<Platform>();
		if (GameManager.instance.gameMode == 4) {
			Destroy(myPlatform);
			Destroy(exit.GetComponent<Platform>());
			gameObject.GetComponent<SpriteRenderer>().color = Color.white;
			exit.GetComponent<SpriteRenderer>().color = Color.white;
		}
	}

	void Update() {
		// Retries every frame while the sprite is still white, such as before the Platform has
		// coloured it. The list is cleared first so repeats add no duplicates.
		if (spriteColor == Color.white) {
			spriteColor = gameObject.GetComponent<SpriteRenderer>().color;
			particleEffects.Clear();
			Vector3 newColor = Vector3.zero;
			foreach (ParticleSystem x in gameObject.GetComponentsInChildren<ParticleSystem>()) {
				newColor.x = spriteColor.r;
				newColor.y = spriteColor.g;
				newColor.z = spriteColor.b;
				// Entry particles use the colour normalised to length 0.75, e.g. (1,1,0) becomes
				// about (0.53,0.53,0); exit particles use the raw colour.
				newColor = newColor.normalized*0.75f;
				x.particleSystem.startColor = new Color(newColor.x, newColor.y, newColor.z, x.particleSystem.startColor.a);
				particleEffects.Add(x);
			}
			foreach (ParticleSystem x in exit.GetComponentsInChildren<ParticleSystem>()) {
				x.particleSystem.startColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, x.particleSystem.startColor.a);
				particleEffects.Add(x);
			}
		}

		RaycastHit hit;
		if (GameManager.instance.gameMode != 4 && Physics.Raycast(transform.position, Vector3.forward, out hit, 30 , mask)) {
			BackPlane bP = hit.collider.gameObject.GetComponent<BackPlane>();
			if (bP) {
				currentColour = bP.backNumber;
				
			}
		}

		// A colour different from the background means the portal is active: everything inside is
		// moved to the exit.
		if (currentColour != myPlatform.GetColorNum()) {
			if (exit != null && objectsIn.Count > 0) {
				if (particle != null) {
					SpawnParticle();
				}
				SoundManager.Play("Environment/PortalSound", false, 1, false);

				foreach (GameObject o in objectsIn) {
					if (o != null) {
						o.transform.position = exit.gameObject.transform.position;
						MovementController pMover = o.GetComponent<MovementController>();
						if (pMover != null && !pMover.GetIsRemote()) {
							// Only local players with a MovementController count toward the portal
							// statistic.
							StatTracker.ModStat("numPortal", 1);
						}
						
					}
				}
				// The list is replaced, so objects must enter the trigger again to be sent once
				// more.
				objectsIn = new List<GameObject>();
			}
			if (!particlesActive) {
				for (int i = 0; i < particleEffects.Count; i++) {
					particleEffects[i].enableEmission = true;
				}
				particlesActive = true;
			}
			
		}
		else if (currentColour == myPlatform.GetColorNum() && particlesActive) {
			for (int i = 0; i < particleEffects.Count; i++) {
				particleEffects[i].enableEmission = false;
			}
			particlesActive = false;
		}
	}

	/// <summary>
	/// Only Player and Enemy tags are tracked, and each object only once.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if (AllowPassage(other.gameObject.tag) && !objectsIn.Contains(other.gameObject)) {
			objectsIn.Add(other.gameObject);
			return;
		}
	}

	void OnTriggerExit(Collider other) {
		if (AllowPassage(other.gameObject.tag) && objectsIn.Contains(other.gameObject)) {
			objectsIn.Remove(other.gameObject);
			return;
		}
	}

	/// <summary>
	/// Spawns one copy of the particle prefab at each end, tinted with the portal's sprite colour.
	/// </summary>
	void SpawnParticle() {
		entryParticle = (GameObject) Instantiate(particle);
		entryParticle.transform.position = transform.position;
		foreach (ParticleSystem x in entryParticle.GetComponentsInChildren<ParticleSystem>()) {
				x.particleSystem.startColor = spriteColor;
			}

		exitParticle = (GameObject) Instantiate(particle);
		exitParticle.transform.position = exit.transform.position;
		foreach (ParticleSystem x in exitParticle.GetComponentsInChildren<ParticleSystem>()) {
				x.particleSystem.startColor = spriteColor;
			}
	}

	bool AllowPassage(string objectTag) {
		if (objectTag == "Player" || objectTag == "Enemy") {
			return true;
		}

		return false;
	}
}
