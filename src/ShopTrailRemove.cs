/*
 * Destroys its own game object once the particle system on it has no live particles, checking
 * after every frame.
 */
using UnityEngine;
using System.Collections;

public class ShopTrailRemove : MonoBehaviour
{
    ParticleSystem ps;

    void Start()
    {
        ps = this.gameObject.GetComponent<ParticleSystem>();

        StartCoroutine(OnUpdate());
    }

    IEnumerator OnUpdate()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (ps && !ps.IsAlive())
            {
                Destroy(gameObject);
            }
        }
    }

}
