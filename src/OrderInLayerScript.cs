/*
 * Applies the configured sorting layer name and sorting order to this object's Canvas when it
 * starts.
 */
using UnityEngine;

public class OrderInLayerScript : MonoBehaviour {


    public string _sortingName;
    public int _sortingOrder;

    void Start()
    {
        gameObject.GetComponent<Canvas>().sortingLayerName = _sortingName;
        gameObject.GetComponent<Canvas>().sortingOrder = _sortingOrder;
    }
}
