/*
 * Animates the x and y of the local scale, keeping z. An optional intro grows the scale from zero
 * to firstScale over firstTime seconds. It then cycles through scales, blending from the previous
 * target to each one over the matching entry in times. onlyX or onlyY keeps the other axis as it
 * is.
 */
using UnityEngine;

public class TimeScale : MonoBehaviour {
    public float firstTime;
    public Vector2 firstScale;
    public float[] times;
    public Vector2[] scales;
    public bool onlyX;
    public bool onlyY;

    private int current = 0;
    private float counter = 0;
    private Vector2 prevScale;
    private float t;

	// Use this for initialization
	void Start () {
	    if (firstTime > 0)
        {
            // During the intro the counter runs down from firstTime instead of up.
            counter = firstTime;
            transform.localScale = new Vector3(0, 0, transform.localScale.z);
        }
        prevScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (firstTime > 0 && counter > 0)
        {
            t += Time.deltaTime / firstTime;
            counter -= Time.deltaTime;
            if (counter <= 0)
            {
                transform.localScale = new Vector3(firstScale.x, firstScale.y, transform.localScale.z);
                prevScale = transform.localScale;
                counter = 0f;
                // Clearing firstTime sends every later frame into the cycle.
                firstTime = 0;
                t = 0;
            }
            else
            {
                float newScaleX = (onlyY) ? transform.localScale.x : Mathf.Lerp(prevScale.x, firstScale.x, t);
                float newScaleY = (onlyX) ? transform.localScale.y : Mathf.Lerp(prevScale.y, firstScale.y, t);
                transform.localScale = new Vector3(newScaleX, newScaleY, transform.localScale.z);
            }
        }
        else
        {
            t += Time.deltaTime / times[current];
            counter += Time.deltaTime;

            if (counter > times[current])
            {
                prevScale = scales[current];
                counter = 0f;
                t = 0;

                // The cycle length is the shorter array's: 3 scales and 2 times visit indices 0
                // and 1 only.
                if (current < scales.Length - 1 && current < times.Length - 1)
                {
                    current++;
                }
                else
                {
                    current = 0;
                }
            }

            // Mathf.Lerp clamps t, so a last frame with t past 1 lands exactly on the target.
            float newScaleX = (onlyY) ? transform.localScale.x : Mathf.Lerp(prevScale.x, scales[current].x, t);
            float newScaleY = (onlyX) ? transform.localScale.y : Mathf.Lerp(prevScale.y, scales[current].y, t);
            transform.localScale = new Vector3(newScaleX, newScaleY, transform.localScale.z);
        }
	}
}
