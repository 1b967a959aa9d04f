/*
 * Spawns a networked copy of prefabToSpawn at this transform, or moves an existing object's Player
 * child here, at the lifecycle point that whenToSpawn selects. After a spawn that this client
 * owns, it tells all clients this spawner is occupied for two seconds. Spawn managers read that
 * state through Occupied.
 */
using UnityEngine;
using System.Collections;

public class PrefabSpawnerMP : Photon.MonoBehaviour {
	public GameObject prefabToSpawn;
	public Transform playerRotationRef;
	
	public enum WhenToSpawn { Awake, Start, OnEnable, Manual, Disabled }
	public WhenToSpawn whenToSpawn;
	
	public SignalSender onSpawnedSignals;

	private PhotonView pv;

	public bool occupied = false;

	public bool Occupied {
		get {
			return occupied;
		}
	}

	public bool removeCloneFromName = true;

	private GameObject lastSpawnedPlayer;

	// Use this for initialization
	void Awake () {
		// Must be set before SpawnIt can run from Awake, because SpawnIt reads pv.isMine.
		pv = PhotonView.Get(this);
		if (whenToSpawn == WhenToSpawn.Awake) {
			this.SpawnIt(null);
		}
	}

	void Start() {
		if (whenToSpawn == WhenToSpawn.Start) {
			this.SpawnIt(null);
		}
	}

	void OnEnable() {
		if (whenToSpawn == WhenToSpawn.OnEnable) {
			this.SpawnIt(null);
		}
	}
	
	public GameObject SpawnIt(GameObject go) {
		if (prefabToSpawn == null) {
			if (Debug.isDebugBuild) {
				Debug.LogError("There is no prefab assigned to the PrefabSpawner!", this);
			}
		} else if (whenToSpawn != WhenToSpawn.Disabled) {
			if (go == null) {
				go = PhotonNetwork.Instantiate(prefabToSpawn.name, transform.position, transform.rotation, 0);
				if (removeCloneFromName) {
					go.name = go.name.Replace("(Clone)", string.Empty);
				}
			} else {
				go.transform.FindChild("Player").position = transform.position;
			}
	
			if (playerRotationRef != null) {
				go.transform.FindChild("Player").rotation = playerRotationRef.rotation;
			}
			
			onSpawnedSignals.SendSignals(this);

			if (pv.isMine) {
				StartCoroutine(SetOccupied(true));
			}
		}

		// Returns go unchanged, possibly null, when no prefab is assigned or spawning is Disabled.
		return go;
	}

	private IEnumerator SetOccupied(bool isOccupied) {
		if (pv != null) {
			pv.RPC("SetOccupiedOverNetwork", PhotonTargets.All, isOccupied);
		} else {
			yield break;
		}

		// After two seconds the coroutine starts itself again with false, which tells all clients
		// the spawner is free and then ends.
		if (isOccupied) {
			yield return new WaitForSeconds(2);
		
			StartCoroutine(SetOccupied(false));
		}
	}

	[RPC]
	private void SetOccupiedOverNetwork(bool isOccupied) {
		occupied = isOccupied;
	}

	private void OnDrawGizmos() {
		if (Application.isPlaying) { // gizmos draw at the location the player spawns, remove them after spawn
			return;
		}

		Gizmos.color = Color.white;
		Gizmos.DrawSphere(transform.position, 0.5f);
	}
}
