/*
 * Keeps an enemy facing the way it moves by flipping its local x scale, and can force its world x
 * scale back to positive.
 */
using UnityEngine;

public class EnemyScale : MonoBehaviour {

	public bool lockX = false;
	public bool flipXWithMove = false;
	
	private float lastX;
	
	// Use this for initialization
	void Start () {
		lastX = transform.position.x;
	}
	
	// Update is called once per frame
	void Update () {
		if(flipXWithMove)
		{
			// Checking the scale sign makes each flip happen once per change of direction.
			if(transform.position.x < lastX && transform.localScale.x > 0)
			{
				transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x)*-1,transform.localScale.y,transform.localScale.z);
			}
			else if (transform.position.x > lastX && transform.localScale.x < 0)
			{
				transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x),transform.localScale.y,transform.localScale.z);
			}
			
			lastX = transform.position.x;
		}
	}

	void LateUpdate () {
		if(lockX)
		{
			if(transform.lossyScale.x < 0)
			{
				// Multiplying by (-1, 1, 1) negates local x, cancelling a parent's flip after
				// Update has run.
				transform.localScale = Vector3.Scale(transform.localScale, -Vector3.right+Vector3.up+Vector3.forward);
			}
		}
	}
}
