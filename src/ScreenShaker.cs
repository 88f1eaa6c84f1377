/*
 * Shakes a set of transforms around stored origin positions for a limited time. Origins are
 * captured in Start and again whenever UpdateOrigins is called, which Resizer does after aligning
 * or zooming the field. RectTransforms are stored as local positions and other transforms as
 * screen points through the main camera. Shake sets a duration that Update counts down at
 * decreaseFactor per second, and then every object is returned to its origin.
 */
using UnityEngine;

public class ScreenShaker : MonoBehaviour
{
    [SerializeField]
    private Transform[] objectsToShake;
    private Vector3[] objectsOrigPos;

    [SerializeField]
    private float shakeAmount = 1;
    [SerializeField]
    private float decreaseFactor = 1;

    Vector3 offset;

    private float shakeDuration = 0;

    private void Start()
    {
        // UpdateOrigins writes into this array, so it needs Start to have run first.
        objectsOrigPos = new Vector3[objectsToShake.Length];
        UpdateOrigins();
    }

    public void UpdateOrigins()
    {
        for(int i = 0; i < objectsToShake.Length; i++)
        {
            if (objectsToShake[i] is RectTransform)
            {
                objectsOrigPos[i] = objectsToShake[i].localPosition;
            }
            else
            {
                objectsOrigPos[i] = Camera.main.WorldToScreenPoint(objectsToShake[i].localPosition);
            }
        }

    }

    private void Update()
    {
        if (shakeDuration == 0)
        {
            return;
        }

        if (shakeDuration > 0)
        {
            // The random offset has length up to 1, scaled by shakeAmount. Only x and y are
            // applied, and z keeps its origin value.
            offset = Random.insideUnitSphere * shakeAmount;
            for(int i = 0; i < objectsToShake.Length; i++)
            {
                if (objectsToShake[i] is RectTransform)
                {
                    objectsToShake[i].localPosition = new Vector3(objectsOrigPos[i].x + offset.x, objectsOrigPos[i].y + offset.y, objectsOrigPos[i].z);                    
                }
                else
                {
                    objectsToShake[i].localPosition = Camera.main.ScreenToWorldPoint(new Vector3(objectsOrigPos[i].x + offset.x, objectsOrigPos[i].y + offset.y, objectsOrigPos[i].z));
                }
            }

            // With default settings, Shake's value of 4 lasts four seconds; a decreaseFactor of 2
            // halves that.
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            // Reached once the duration drops below zero. Clearing it makes Update return early
            // until the next Shake.
            shakeDuration = 0f;
            for (int i = 0; i < objectsToShake.Length; i++)
            {
                if (objectsToShake[i] is RectTransform)
                {
                    objectsToShake[i].localPosition = objectsOrigPos[i];
                }
                else
                {
                    objectsToShake[i].localPosition = Camera.main.ScreenToWorldPoint(objectsOrigPos[i]);
                }
            }
        }
    }

    public void Shake()
    {
        shakeDuration = 4;
    }
}
