/*
 * Fades a shine image in and out forever at random intervals. An initial wait of 0 to 2 s, then
 * waits of 1 to 3 s, set isShine; the per-frame Shine loop then steps alpha by 0.05 up past 1 and
 * back below 0. That takes about 21 frames each way before the loop clears isShine and starts the
 * next wait.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShopCoinShine1 : MonoBehaviour {

    public Image _shine;

    float  _alpha;

    bool dir;

    bool isShine;

    void Start()
    {
        StartCoroutine(Wait(Random.Range(0f, 2f)));
        StartCoroutine(Shine());
    }

    IEnumerator Shine()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (isShine)
            {
                // The colour is written before the step, so the alpha shown trails the new value
                // by one frame.
                _shine.color = new Color(1f, 1f, 1f, _alpha);

                if (!dir)
                {
                    _alpha += 0.05f;

                    if (_alpha > 1)
                    {
                        dir = !dir;
                    }
                }
                else
                {
                    _alpha -= 0.05f;

                    if (_alpha < 0)
                    {
                        dir = !dir;
                        isShine = false;
                        StartCoroutine(Wait(Random.Range(1f, 3f)));
                    }
                }
            }
        }       
    }

    IEnumerator Wait(float time)
    {
        yield return new WaitForSeconds(time);

        isShine = true;
    }
}
