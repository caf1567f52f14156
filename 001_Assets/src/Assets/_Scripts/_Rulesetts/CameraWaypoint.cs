using UnityEngine;

public class CameraWaypoint : MonoBehaviour {

	public bool activateAutoScroll = false;
	public float scrollSpeedOverride;
	public Vector3 scrollDirOverride = Vector3.zero;
	public Vector3 scrollLineOverride = Vector3.zero;

	public bool overrideScrollOffset;
	public float newScrollOffset;

	
	// Use this for initialization
	void Start () {
		if(GameManager.instance.IsItCMaster()){
			activateAutoScroll = true;
			scrollSpeedOverride = 3.0f;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
