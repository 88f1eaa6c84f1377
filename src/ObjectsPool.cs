using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named pools of prefab clones, set up in the inspector with PoolInfo entries. Each pool makes
/// poolSize inactive clones when it wakes; a pool that is not fixedSize makes another clone when
/// it runs dry. Every clone carries a PoolObject naming its pool. A returned object is only
/// deactivated, so it stays under whatever parent it had.
/// </summary>
public class ObjectsPool : MonoBehaviour
{
	[SerializeField]
	private PoolInfo[] poolInfo;

	private Dictionary<string, Queue<GameObject>> _free = new Dictionary<string, Queue<GameObject>>();

	private void Awake()
	{
		foreach (PoolInfo info in poolInfo)
		{
			Queue<GameObject> free = new Queue<GameObject>();
			for (int i = 0; i < info.poolSize; i++)
			{
				free.Enqueue(CreateObject(info));
			}
			_free[info.poolName] = free;
		}
	}

	public GameObject GetObjectFromPool(string poolName, Vector3 position, Quaternion rotation)
	{
		PoolInfo info = System.Array.Find(poolInfo, p => p.poolName == poolName);
		if (info == null)
		{
			Debug.LogError("No pool named " + poolName);
			return null;
		}

		GameObject go = null;
		while (go == null && _free[poolName].Count > 0)
		{
			go = _free[poolName].Dequeue();
		}
		if (go == null)
		{
			if (info.fixedSize)
				return null;
			go = CreateObject(info);
		}

		go.GetComponent<PoolObject>().isPooled = false;
		go.transform.position = position;
		go.transform.rotation = rotation;
		go.SetActive(true);
		return go;
	}

	public void ReturnObjectToPool(GameObject go)
	{
		PoolObject poolObject = go.GetComponent<PoolObject>();
		if (poolObject == null || !_free.ContainsKey(poolObject.poolName))
		{
			Destroy(go);
			return;
		}
		// An object already back in its pool is not queued twice.
		if (poolObject.isPooled)
			return;

		poolObject.isPooled = true;
		go.SetActive(false);
		_free[poolObject.poolName].Enqueue(go);
	}

	private GameObject CreateObject(PoolInfo info)
	{
		GameObject go = Instantiate(info.prefab, transform);
		go.name = info.prefab.name;
		PoolObject poolObject = go.GetComponent<PoolObject>();
		if (poolObject == null)
			poolObject = go.AddComponent<PoolObject>();
		poolObject.poolName = info.poolName;
		poolObject.isPooled = true;
		go.SetActive(false);
		return go;
	}
}
