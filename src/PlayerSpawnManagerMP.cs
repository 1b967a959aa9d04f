/*
 * Places the local player at a free spawn point in a Photon match. The master client takes the
 * first unoccupied spawner in a shuffled order and spawns there directly. Any other client asks
 * the master by RPC; the master reserves a spawner and replies with its index. The client polls
 * every frame until the reply arrives or ten seconds pass. Both paths share the cached shuffled
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class PlayerSpawnManagerMP : MonoBehaviour {
	
	private System.Random random = new System.Random();

	public enum When {
		Manual, Awake
	}
	public When whenToSpawn;
	
	public PrefabSpawnerMP[] playerSpawners;
	public static PlayerSpawnManagerMP instance;
	
	private PrefabSpawnerMP[] randomSpawners;
	private float lastRandomizedTime;	// ticked to prevent randomization every request
	
	// only used by non-masterclient (ish), set by rpc
	private PrefabSpawnerMP spawnPoint;

	private void Awake() {
		instance = this;

		if (whenToSpawn == When.Awake) {
			Spawn();
		}
	}

	public void Spawn() {
		// Null makes the spawner create a new player prefab; a given object has its Player child
		// moved instead.
		StartCoroutine(SpawnPlayer(null));
	}

	public void Spawn(GameObject go) {
		StartCoroutine(SpawnPlayer(go));
	}

	private IEnumerator SpawnPlayer(GameObject go) {
		float timeoutCounter = 0;
		
		if (playerSpawners.Length > 0) {
			if (!PhotonNetwork.isMasterClient) {
				spawnPoint = null;
				this.GetComponent<PhotonView>().RPC("SpawnPointRequest", PhotonTargets.MasterClient, PhotonNetwork.player);
				while (spawnPoint == null) {
					// Adds up Time.deltaTime each frame, so after about 10 seconds of game time
					// the player goes back to the menu.
					timeoutCounter += Time.deltaTime;
					if (timeoutCounter > 10) {
						ArenaManager.ReturnToMenu();
						yield break;
					}

					yield return 0;
				}

				// The spawned object must have a child named Player.
				ArenaManager.instance.LocalPlayerGameObject = spawnPoint.SpawnIt(go).transform.FindChild("Player").gameObject;
			} else {
				// If every spawner is occupied, the loop ends and nothing is spawned.
				foreach (PrefabSpawnerMP s in ShuffleSpawners()) {
					if (!s.Occupied) {
						ArenaManager.instance.LocalPlayerGameObject = s.SpawnIt(go).transform.FindChild("Player").gameObject;
						yield break;
					}
				}
			}
		} else if (Debug.isDebugBuild) {
			Debug.LogError("No Player Spawn Points have been defined!");
		}
	}

	private PrefabSpawnerMP[] ShuffleSpawners() { 
		// make sure at least 5 seconds have passed have randoming
		// this is used for spawn points, and shuffling every request by 
		// many clients will yield worse and worse randomization
		if (Time.time > (lastRandomizedTime + 5) || randomSpawners == null) {
			List<KeyValuePair<int,PrefabSpawnerMP>> pairs = 
				new List<KeyValuePair<int,PrefabSpawnerMP>>(playerSpawners.Length);

			foreach (PrefabSpawnerMP psr in playerSpawners) {
				pairs.Add(new KeyValuePair<int,PrefabSpawnerMP>(random.Next(), psr));
			}

			IOrderedEnumerable<KeyValuePair<int,PrefabSpawnerMP>> sortedPairs = pairs.OrderBy(
				(KeyValuePair<int,PrefabSpawnerMP> item) => { return item.Key; });

			int idx = 0;
			PrefabSpawnerMP[] shuffled = new PrefabSpawnerMP[playerSpawners.Length];
			foreach (KeyValuePair<int,PrefabSpawnerMP> p in sortedPairs) {
				shuffled[idx++] = p.Value;
			}

			lastRandomizedTime = Time.time;
			randomSpawners = shuffled;
		}

		return randomSpawners;
	}

	private void OnDrawGizmosSelected() {
		foreach (PrefabSpawnerMP ps in playerSpawners) {
			if (ps != null) {
				Gizmos.DrawLine(transform.position, ps.transform.position);
			}
		}
	}
	[RPC]
	private void SpawnPointRequest(PhotonPlayer player) {
		PrefabSpawnerMP psmp = null;
		// There is no break, so the master gives away the last unoccupied spawner in the shuffled
		// order, while for itself it takes the first.
		foreach (PrefabSpawnerMP s in ShuffleSpawners()) {
			if (!s.Occupied) {
				psmp = s;
			}
		}

		if (psmp != null) {
			// held for a while, as SpawnIt holds the master's own spawn point, so the next request gets another
			psmp.StartCoroutine("SetOccupied", true);
			// Sends an index into playerSpawners, so both sides must list the spawners in the same
			// order. If no spawner is free, no reply is sent and the requester times out.
			this.GetComponent<PhotonView>().RPC("SpawnPointReply", player, System.Array.IndexOf(playerSpawners, psmp));
		}
	}

	[RPC]
	private void SpawnPointReply(int idx) {
		spawnPoint = playerSpawners[idx];
	}
}
