/*
 * Instantiates a prefab on a countdown timer and sets up each copy before its own Start runs. It
 * can set rotation, parent, TimeMove movements, a Suicide lifetime, velocity and platform colours.
 * Colours come either from the setColors sequence, in order and wrapping round, or from
 * CheckPlatformColor, which avoids repeating the previous colour. While networked, colour
 * sequences and random intervals are built so they do not depend on random draws made at spawn
 * time.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour {

	public float initialSpawn = 5;
	public float spawnTime = 5;
	
	public GameObject prefab;

	public bool useRandom;
	public bool simpleRotate;
	public bool parentToSpawner;
	public Vector2 randomRange = new Vector2(0, 0);
	public Vector3 customRotation = new Vector3(0, 0, 0);

	public TimeMovement[] timeMoveMovements;
	public float timeMoveEasing;
	public TimeMove timeMoveSyncWithObject;

	public float suicideTime;

	public bool repeatColors;
	public int[] setColors;
	int setColorCounter = 0;
	int lastColor = -1;

	GameManager gameManager;

	public Vector3 cannonSpeed;

	void Start () {
		gameManager = GameManager.instance;
		// Zero range turns random timing off, and a reversed range is swapped so Random.Range gets
		// min and max in order.
		if (useRandom) {
			if (randomRange.x == 0 && randomRange.y == 0) {
				useRandom = false;
			}
			if (randomRange.x > randomRange.y) {
				float temp = randomRange.x;
				randomRange.x = randomRange.y;
				randomRange.y = temp;
			}
		}
		for (int i = 0; i < setColors.Length; i++) {
			// -1 entries become a random colour from 0 to 3 once, at start.
			if (setColors[i] == -1) {
				setColors[i] = Random.Range(0,4);
			}
		}
		// Builds 20 colours where neighbours differ: a repeat is bumped by one modulo 4, e.g. 3,3
		// becomes 3,0. The last and first entries can still match when the sequence wraps.
		if (NetworkManager.instance != null && setColors.Length == 0) {
			setColors = new int[20];
			setColors[0] = Random.Range(0, 4);
			for (int i = 1; i < setColors.Length; i++) {
				setColors[i] = Random.Range(0, 4);
				if (setColors[i] == setColors[i-1]) {
					setColors[i] = ((setColors[i] + 1)%4);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Spawning pauses while a level transition exists.
		if (LevelTransition.instance == null) {
			if (initialSpawn > 0) {
				initialSpawn -= Time.deltaTime;
			}
			else {
				if (prefab != null) {
					GameObject newObject;
					// Rotation priority: custom Euler angles if non-zero, else 90° about x, else
					// no rotation.
					if (customRotation != Vector3.zero) {
						newObject = (GameObject) Instantiate(prefab, transform.position, Quaternion.Euler(customRotation));
					}
					else if (simpleRotate) {
						newObject = (GameObject) Instantiate(prefab, transform.position, Quaternion.Euler(90, 0, 0) );
					}
					else {
						newObject = (GameObject) Instantiate(prefab, transform.position, Quaternion.identity);
					}

					if (parentToSpawner) {
						newObject.transform.parent = gameObject.transform;
					}

					// The override runs only if the prefab itself has a TimeMove component.
					if (timeMoveMovements != null && timeMoveMovements.Length > 0 && prefab.GetComponent<TimeMove>() != null) {
						OverrideTimeMove(newObject.GetComponent<TimeMove>());
					}


					if (suicideTime > 0) {
						if (prefab.GetComponent<Suicide>() == null) {
							newObject.AddComponent<Suicide>();
						}
						newObject.GetComponent<Suicide>().seconds = suicideTime;
					}

					// Setting specificColor right after Instantiate takes effect because Platform
					// reads it later in its Start.
					if (setColors.Length > 0) {
						foreach (Platform p in newObject.GetComponentsInChildren<Platform>()) {
							p.specificColor = setColors[setColorCounter];
						}
						foreach (BackPlane b in newObject.GetComponentsInChildren<BackPlane>()) {
							b.SetColor(setColors[setColorCounter]);
						}
						setColorCounter += 1;
						if (setColorCounter >= setColors.Length) {
							setColorCounter = 0;
						}
					}
					else if (!repeatColors) {
						Platform[] platforms = newObject.GetComponentsInChildren<Platform>();
						if (platforms.Length > 0) {
							CheckPlatformColor(platforms);
						}
					}
					if (cannonSpeed.magnitude > 0 && newObject.rigidbody != null) {
						newObject.rigidbody.velocity = cannonSpeed;
					}
				}


				else {
					// With no prefab the spawner removes itself, but this frame still adds the
					// next interval.
					Destroy(this);
				}

				// The interval is added rather than assigned, so overshoot carries over: a
				// countdown of -0.02 plus 5 gives 4.98. Networked random timing uses the floored
				// midpoint, e.g. range (2,5) gives 3.
				if (useRandom) {
					
					if (NetworkManager.instance == null) {
						initialSpawn += Random.Range(randomRange.x, randomRange.y);
					}
					else {
						initialSpawn += (int) Mathf.Floor((randomRange.x + randomRange.y)/2);
					}
				}
				else {
					initialSpawn += spawnTime;
				}
			}
		}
	}

	/// <summary>
	/// Builds a new movements array for the spawned mover, so the spawner's array is not shared
	/// with it.
	/// </summary>
	void OverrideTimeMove(TimeMove prefabMover) {
		
		prefabMover.easeTime = timeMoveEasing;
		prefabMover.movements = new TimeMovement[timeMoveMovements.Length];
		prefabMover.otherTimeMover = timeMoveSyncWithObject;
		for (int i = 0; i < timeMoveMovements.Length; i++) {
			prefabMover.movements[i] = timeMoveMovements[i];
		}
	}

	/// <summary>
	/// lastColor persists across spawns and is updated even when a platform already has a fixed
	/// colour.
	/// </summary>
	void CheckPlatformColor(Platform[] platforms) {
		foreach (Platform platform in platforms) {
			int num = gameManager.getRandColor();
			while (num == lastColor) {
				num = gameManager.getRandColor();
			}
			lastColor = num;
			if (platform.specificColor == -1) {
				platform.specificColor = num;
			}
		}
	}
}
