/*
 * Shrinks the object uniformly from startSize to zero over duration seconds and then destroys it;
 * by default it uses unscaled time, so it keeps shrinking while the game is paused.
 */
using UnityEngine;

public class ShrinkOverTime : MonoBehaviour
{
    public float startSize;
    public float duration, remaining;
    public bool ignoreTileScale = true;

    private void Start()
    {
        remaining = duration;
        gameObject.GetComponent<MeshRenderer>().material.renderQueue = 3020;
    }

    private void Update()
    {
        if(ignoreTileScale)
            remaining -= Time.unscaledDeltaTime;
        else
            remaining -= Time.deltaTime;

        // Scale falls linearly, e.g. duration 2, startSize 1 and remaining 0.5 give 0.25.
        float s = remaining / duration * startSize;
        transform.localScale = new Vector3(s, s, s);

        if (remaining <= 0)
            Destroy(gameObject);
    }
}
