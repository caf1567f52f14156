using UnityEngine;

/// <summary>
/// Makes background elements slowly move in a direction
/// </summary>
public class BackMover : MonoBehaviour
{

    public Vector3 dir = new Vector3(0, 0, 0); //DIRECTION TO MOVE

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.position += dir * Time.deltaTime;
    }
}
