/*
 * Places this particle system's renderer on the ModalWindow sorting layer, order 2.
 */
using UnityEngine;

public class GameParticleSortLayer : MonoBehaviour
{
    void Start()
    {
        Renderer r = GetComponent<ParticleSystem>().GetComponent<Renderer>();
        r.sortingLayerName = "ModalWindow";
        r.sortingOrder = 2;
    }
}
