/*
 * Applies a costume and palette color from the CostumesManager on "_GameManager" to the
 * MovementController on this object, after a short delay. The costume and gender are set first,
 * and the color on a later frame. A zero scrollList then removes this component; otherwise the
 * costume cycles every 0.75 seconds.
 */
using UnityEngine;

public class SetPlayerAppearance : MonoBehaviour {
	public int colorNum;
	public int costumeNum;
	/// <summary>
	/// The x value is the first costume index to cycle through and y is the last; zero turns
	/// cycling off.
	/// </summary>
	public Vector2 scrollList = Vector2.zero;
	float counter;
	bool scrolling;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (!scrolling) {
			counter += Time.deltaTime;
			if (counter > 0.1f && counter < 9) {
				CostumesManager costumesManager = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
				MovementController player = GetComponent<MovementController>();
				int playerNum = player.playerNum;
				costumesManager.SetAppearance(playerNum, costumesManager.costumes[costumeNum].code, costumesManager.costumes[costumeNum].femaleSkeleton);
				player.SetGender(costumesManager.costumes[costumeNum].femaleSkeleton);
				// Adding 10 moves counter past 10 (for example 0.12 becomes 10.12), so the color
				// branch runs on a following frame.
				counter += 10;
			}else if (counter > 10) {
				CostumesManager costumesManager = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
				MovementController player = GetComponent<MovementController>();
				
				player.setColor(costumesManager.costumes[costumeNum].palette[colorNum]);
				
				
				
				if (scrollList == Vector2.zero) {
					Destroy(this);
				}else {
					//start costume scrollies
					scrolling = true;
					counter = 0;
				}
			}
		}else {
			if (counter <= 0) {
				costumeNum++;
				if (costumeNum > scrollList.y) {
					// Wraps back to x, so a range of (2,5) steps 5, then 2.
					costumeNum = Mathf.FloorToInt(scrollList.x);
				}
				counter = 0.75f;
				//do color update
				CostumesManager costumesManager = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
				MovementController player = GetComponent<MovementController>();
				int playerNum = player.playerNum;
				costumesManager.SetAppearance(playerNum, costumesManager.costumes[costumeNum].code, costumesManager.costumes[costumeNum].femaleSkeleton);
				player.SetGender(costumesManager.costumes[costumeNum].femaleSkeleton);
				player.setColor(costumesManager.costumes[costumeNum].palette[colorNum]);
			}else {
				counter -= Time.deltaTime;
			}
		}
	}
}
