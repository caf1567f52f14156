/*
 * Picks one random index and gives each SpriteRenderer the sprite at that index in its paired
 * group, so all renderers show matching variants. Pairs run to the shorter array; groups too short
 * for the index are skipped.
 */
using UnityEngine;

[System.Serializable]
public class SpriteGroup
{
		public Sprite[] sprites;
}

public class GroupSpriteChange : MonoBehaviour
{
		public SpriteGroup[] spriteGroups;
		public SpriteRenderer[] gameObjects;
		// Use this for initialization
		void Start ()
		{
				// The index range comes from the first group only; the integer Range excludes its
				// upper bound, so 3 sprites give 0 to 2.
				int randomPick = Random.Range (0, spriteGroups [0].sprites.Length);
				for (int i = 0; i < Mathf.Min (spriteGroups.Length, gameObjects.Length); i++) {
						if (spriteGroups [i] == null || randomPick >= spriteGroups [i].sprites.Length)
								continue;
						if (spriteGroups [i].sprites [randomPick] == null)
								Debug.Log ("C");
						if (gameObjects [i] != null && spriteGroups [i] != null && spriteGroups [i].sprites [randomPick] != null)
								gameObjects [i].sprite = spriteGroups [i].sprites [randomPick];
				}
		}
	
}
