/*
 * A run timer that persists across scene loads; each Awake makes the newest copy the instance.
 * Initialize stores the target scene and challenge. When that scene loads while the state is 0,
 * the state moves to 1 and the text is attached to the camera. In state 2, set through SetState,
 * the timer counts real time and shows it as m:ss.
 */
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
    public static ChallengeManager instance;
    public Vector2 challengeCoord;
    public string targetScene = string.Empty;
    public int targetChallenge = -1;
    public float timer = 0f;
    public bool isSpace;
    /// <summary>
    /// 0 before the target scene, 1 after it loads; 2 is the timing state, and states other than 1
    /// are set only through SetState.
    /// </summary>
    int state;
    private bool initialized;
    TextMesh textMesh;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        textMesh = GetComponent<TextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        if (initialized)
        {
            if (state == 2 && Time.timeScale > 0.01f)
            {
                // Dividing by timeScale turns scaled time into real time, and frames at timeScale
                // 0.01 or less are skipped. The cap of 599 stops the display at 9:59.
                timer += Time.deltaTime / Time.timeScale;
                timer = Mathf.Min(timer, 599);
            }
        }

        if (textMesh != null)
        {
            if (state == 2)
            {
                string tempSeconds = string.Empty + Mathf.FloorToInt(timer % 60);
                
                if (tempSeconds.Length == 1)
                {
                    tempSeconds = "0" + tempSeconds;
                }
                textMesh.text = Mathf.FloorToInt(timer / 60) + ":" + tempSeconds;

                if (transform.parent != null)
                {
                    transform.localPosition = Vector3.right * -21f + Vector3.up * 12f + Vector3.forward;
                }
            }
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName != "Loading")
        {
            // Every scene except "Loading" resets the text, but the timer itself is not reset.
            textMesh.text = "0:00";
            // The scene name is compared without regard to case.
            if (Application.loadedLevelName.ToLower() == targetScene.ToLower())
            {
                //wait for checkpoint
                if (state == 0)
                {
                    state = 1;

                    //pop screen in
                    if (textMesh != null && Camera.main != null)
                    {
                        transform.parent = Camera.main.transform;
                        transform.localPosition = Vector3.right * -21f + Vector3.up * 12f + Vector3.forward;
                    }
                }
            }
        }
    }

    public void DetachFromCamera()
    {
        transform.parent = null;
    }

    public void SetState(int newState)
    {
        state = newState;
    }

    public bool Initialize(Vector2 coord, string tarScene, int tarChallenge, bool tarSpace = false)
    {
        challengeCoord = coord;
        // An empty scene name destroys this object after 0.01 seconds and returns false, leaving
        // the other fields unchanged.
        if (tarScene == string.Empty)
        {
            Destroy(gameObject, 0.01f);
            return false;
        }
        targetScene = tarScene;
        targetChallenge = tarChallenge;
        isSpace = tarSpace;
        initialized = true;
        return true;
    }

    public int GetState()
    {
        return state;
    }
}
