/*
 * Pools item objects by type. Start counts the ItemPrefabSpawners of each type and builds one
 * ItemCache per type, sized to that count. Spawn takes the next inactive object from the matching
 * cache, then positions it, activates it and records it in activeCachedObjects. Destroy
 * deactivates pooled objects and really destroys any others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemSpawnManager : MonoBehaviour {
	/// <summary>
	/// Holds a fixed array of inactive instances, handed out round-robin from cacheIndex.
	/// </summary>
	public class ItemCache {
		public GameObject prefab;
		public int typeIndex;
		public int cacheSize = 10;
		
		private GameObject[] objects;
		private int cacheIndex = 0;
		
		public ItemCache(int type, GameObject prefab, int cacheSize) {
			this.typeIndex = type;
			this.prefab = prefab;
			this.cacheSize = cacheSize;
			Initialize();
		}
		
		public void Initialize () {
			objects = new GameObject[cacheSize];
			for(int i = 0; i < cacheSize; ++i) {
				objects[i] = Instantiate(prefab) as GameObject;
				objects[i].SetActive(false);
				objects[i].name = objects[i].name + i;
			}
		}
		
		public GameObject GetNextObjectInCache () {
			GameObject go = null;
			// For example, with size 3, index 1, and slots 1 and 2 active: index moves to 2, then
			// to 0, slot 0 is free, the index ends at 1 and objects[0] is returned.
			for(int i = 0; i < cacheSize; ++i) {
				go = objects[cacheIndex];
				if( !go.activeSelf ) {
					break;
				}
				
				cacheIndex = ++cacheIndex % cacheSize;
			}
		
			// When every slot is active, the current one is passed to Spawner.Destroy and reused,
			// with a warning logged.
			if(go.activeSelf) {
				Debug.LogWarning( "Spawn of " + prefab.name + " exceeds cache size of " + cacheSize + "! Reusing already active object.", go );
				Spawner.Destroy( go );
			}
			
			cacheIndex = ++cacheIndex % cacheSize;
			return go;
		}
	}
	
	public static ItemSpawnManager instance;
	
	public Hashtable activeCachedObjects;
	
	public GameObject[] prefabs;
	
	private ItemPrefabSpawner[] itemSpawners;
	
	private List<ItemCache> caches;
	
	private void Start()
	{
		instance = this;
		caches = new List<ItemCache>();
		itemSpawners = FindObjectsOfType(typeof(ItemPrefabSpawner)) as ItemPrefabSpawner[];
		
		// There are 7 slots, so every itemType must cast to 0–6 and prefabs needs at least 7
		// entries.
		int[] numItems = new int[7];
		foreach(ItemPrefabSpawner spawner in itemSpawners)
			++numItems[(int) spawner.itemType];
		int totalCacheSize = 0;
		for(int i = 0; i < numItems.Length; ++i) {
			caches.Add(new ItemCache(i, prefabs[i], numItems[i]));
			totalCacheSize += numItems[i];
		}
		
		activeCachedObjects = new Hashtable(totalCacheSize);
	}
	
	public GameObject Spawn(ItemType type, Vector3 pos, ItemPrefabSpawner spawner) {
		ItemCache cache = null;
		
		foreach(ItemCache cachedInstance in caches) {
			if(cachedInstance.typeIndex == (int) type) {
				cache = cachedInstance;
				break;
			}
		}
		GameObject item = null;
		
		if(cache == null) {
			// Only a type without a cache gets a plain, unpooled instance.
			item = Instantiate( prefabs[ (int) type ], pos, Quaternion.identity ) as GameObject;
		}
		else {
			item = cache.GetNextObjectInCache();
			
			item.transform.position = pos;
			item.SetActive(true);
			
			activeCachedObjects[ item ] = true;
		}
		
		return item;
	}
	
	public void Destroy(GameObject objectToDestroy) {
		// Pooled objects stay in the table after deactivation, so they keep going back to the pool
		// instead of being destroyed.
		if(instance && instance.activeCachedObjects.ContainsKey(objectToDestroy)){
			objectToDestroy.SetActive(false);
			instance.activeCachedObjects[ objectToDestroy ] = false;
		}
		else {
			UnityEngine.Object.Destroy(objectToDestroy);
		}
	}
	
	private void OnDrawGizmosSelected() {
		if(itemSpawners == null)
			return;
        foreach (ItemPrefabSpawner spawn in itemSpawners)
        if (spawn != null)
            Gizmos.DrawLine(transform.position, spawn.transform.position);
    }
}
