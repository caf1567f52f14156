using UnityEngine;

public class JumpLimit : MonoBehaviour {

	public int jumpLimit;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
