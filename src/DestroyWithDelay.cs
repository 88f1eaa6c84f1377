/*
 * Destroys its GameObject Delay seconds after Start.
 */
using UnityEngine;

public class DestroyWithDelay : MonoBehaviour 
{
    public float Delay;

    void Start()
    {
        Destroy(gameObject, Delay);
    }
}
