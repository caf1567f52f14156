using UnityEngine;

public class MatchColor : MonoBehaviour {
	
	public SpriteRenderer target = null;
	private SpriteRenderer mine;
	
	// Use this for initialization
	void Start () {
		mine = gameObject.GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if (mine != null && target != null) mine.color = target.color;
	}
}
