using UnityEngine;

public class InfiniteRunner : MonoBehaviour {

	public int runDir;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
