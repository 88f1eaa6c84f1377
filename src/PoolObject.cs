/*
 * Tags a GameObject with a pool name and whether it is pooled.
 */
using UnityEngine;
	
public class PoolObject:MonoBehaviour{
	public string poolName;
	public bool isPooled = false;
}
