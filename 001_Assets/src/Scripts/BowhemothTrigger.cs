/*
 * Makes a trigger volume react when the player enters it. It only acts after a manager reference
 * has been taken from BowhemothManager's static field, which happens once a one-second start delay
 * runs out. A parallax point only raises a flag that other code reads through ParallaxIsReady. A
 * load point asks the manager to load the next section and turns off the player's input.
 */
using UnityEngine;

/// <summary>
/// Triggers in the adventure that affect bowhemoth
/// </summary>
public class BowhemothTrigger : MonoBehaviour
{

    public bool isCheckpoint = false;
    public bool isLoadPoint = false;
    public bool isDestroyPoint = false;
    public bool isParallaxPoint = false;

    BowhemothManager manager = null;

    bool readyToParallax = false;
    float startWait = 1f;

    // Update is called once per frame
    void Update()
    {
        // If the static manager is still null when the delay ends, this check fails again each
        // frame, so the lookup is retried until a manager exists.
        if (manager == null && startWait <= 0)
        {
            manager = BowhemothManager.bowhemothManager;
        }
        else
        {
            startWait -= Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Player entries before the manager is found are ignored entirely.
        if (manager != null && other.gameObject.tag == "Player")
        {
            if (isParallaxPoint)
            {
                readyToParallax = true;
            }
            else
            {
                if (isCheckpoint)
                {

                }
                if (isLoadPoint)
                {
                    manager.LoadNext();
                    other.gameObject.GetComponent<PlayerInput>().disableControl = true;
                }
                if (isDestroyPoint)
                {

                }
            }
        }
    }

    public bool ParallaxIsReady()
    {
        return readyToParallax;
    }
}
