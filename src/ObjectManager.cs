/*
 * ObjectContainer registers a list of objects under a scene name in Awake and deregisters it in
 * OnDestroy. ObjectManager keeps these lists in one static map shared by all scenes. Registering a
 * list deactivates every object in the lists already registered, but not in the new one.
 * Deregistering reactivates objects in every registered list, including the one being removed,
 * then drops that scene's entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectContainer : MonoBehaviour
{
    public string sceneName;
    public List<GameObject> objectsToDisable = new List<GameObject>();

    // Use this for initialization
    public void Awake()
    {
        ObjectManager.registerObjectList(sceneName, objectsToDisable);
    }

    public void OnDestroy()
    {
        ObjectManager.deregisterScene(sceneName);
    }
}

/// <summary>
/// Utility class for disabling and enabling objects
/// </summary>
public class ObjectManager
{
    /// <summary>
    /// Values are always List&lt;GameObject&gt;, since registerObjectList is the only place that
    /// adds them.
    /// </summary>
    private static Dictionary<string, object> msObjectMap = new Dictionary<string, object>();
    public static void registerObjectList(string sceneName, List<GameObject> objects)
    {
        foreach (var listObj in msObjectMap.Values)
        {
            var list = listObj as List<GameObject>;
            foreach (var obj in list)
            {
                obj.SetActive(false);
            }
        }
        // Dictionary.Add throws ArgumentException when the name is already registered, e.g. two
        // live containers sharing a sceneName.
        msObjectMap.Add(sceneName, objects);
    }

    public static void deregisterScene(string sceneName)
    {
        foreach (var listObj in msObjectMap.Values)
        {
            var list = listObj as List<GameObject>;
            foreach (var obj in list)
            {
				// Destroyed Unity objects compare equal to null, so they are skipped.
				if(obj != null){
					obj.SetActive(true);
				}                
            }
        }
        // An unknown name is ignored apart from the reactivation above.
        if (msObjectMap.ContainsKey(sceneName))
        {
            msObjectMap.Remove(sceneName);
        }        
    }
}
