/*
 * Destroys its own GameObject once timeBeforeDestroy seconds pass after Start.
 */
using UnityEngine;

public class AutoDestroyObject : MonoBehaviour
{
    public float timeBeforeDestroy;

    void Start()
    {
        Invoke("DestroyMe", timeBeforeDestroy);
    }

    void DestroyMe()
    {
        Destroy(gameObject);
    }
}
