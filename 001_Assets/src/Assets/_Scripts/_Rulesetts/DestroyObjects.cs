using UnityEngine;

public class DestroyObjects : MonoBehaviour {

	public GameObject[] targetObjects;

	// Use this for initialization
	void Start () {
		if (targetObjects.Length != 0) {
			for(int i = 0; i < targetObjects.Length ; i++){
				if (targetObjects[i] != null){
					Destroy (targetObjects[i]);
				}
			}
		}
		Destroy (gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
