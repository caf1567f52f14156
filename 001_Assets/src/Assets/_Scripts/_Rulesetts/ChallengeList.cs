using UnityEngine;

public class ChallengeList : MonoBehaviour {
	public GameObject[] challengeObjects;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool ToggleChallenge(int challengeNum, bool enable = true){
		if (challengeNum < challengeObjects.Length) {
			if(challengeObjects[challengeNum] != null){
				challengeObjects[challengeNum].SetActive(enable);
			}
		}
		return false;
	}
}
