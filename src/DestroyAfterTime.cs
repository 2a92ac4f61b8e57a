using UnityEngine;

/// <summary>
/// Destroys its own GameObject once timeRemaining has counted down to zero.
/// </summary>
public class DestroyAfterTime : MonoBehaviour
{
    // Destroy the provided game object after a length of time
    public float timeRemaining;

    // The update function will handle the countdown and destruction
    void Update()
    {
        // Uses scaled delta time, so the countdown stops while timeScale is 0.
        timeRemaining -= Time.deltaTime;
        if (timeRemaining <= 0)
        {
            Destroy(gameObject);
        }
    }
}
