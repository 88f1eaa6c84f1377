/*
 * Draws this object's particles on the ModalWindow sorting layer at order 2.
 */
using UnityEngine;

public class ShopParticleSortLayer : MonoBehaviour
{

    void Start()
    {
        Renderer _particleRenderer = GetComponent<ParticleSystem>().GetComponent<Renderer>();
        _particleRenderer.sortingLayerName = "ModalWindow";
        _particleRenderer.sortingOrder = 2;
    }


}
