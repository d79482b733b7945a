using UnityEngine;

/// <summary>
/// Removes its object DestroyDelay seconds after Start.
/// </summary>
public class DestroyAfterDelay : MonoBehaviour
{
    public float DestroyDelay = 5f;
    // Use this for initialization
    void Start()
    {
        Destroy(gameObject, DestroyDelay);
    }
}
