/*
 * Spins two glow images around the z axis in opposite directions, at 20 and 17 degrees per second
 * scaled by frame time, after setting both to half opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ShopGlowChest : MonoBehaviour
{

    public Transform GlowTrans_0;

    public Transform GlowTrans_1;

    float speed_0;

    float speed_1;

    void Awake()
    {
        speed_0 = 20;
        speed_1 = -17;

        GlowTrans_0.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        GlowTrans_1.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);

        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            GlowTrans_0.Rotate(Vector3.forward * Time.deltaTime * speed_0);
            GlowTrans_1.Rotate(Vector3.forward * Time.deltaTime * speed_1);
        }
    }
}
