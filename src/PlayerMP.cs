/*
 * The networked arena player, on the "Player" child of the prefab that PrefabSpawnerMP instantiates over
 * Photon. It names the prefab root after its owner, gives the weapons beneath it its view id as the shooter
 * id, announces every spawned player (local and remote) through OnPlayerSpawned, and on the owner's client
 * brings the player back at a free spawn point some seconds after he dies.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Stats))]
[RequireComponent (typeof(KillCounterMP))]
public class PlayerMP : MonoBehaviour {

	public delegate void PlayerMPHandler(PlayerMP player);
	public delegate void PlayerMPIntHandler(PlayerMP player, int newValue);

	public static event PlayerMPHandler OnPlayerSpawned;

	// Subscribed by HUDControllerMP; the arena has no XP, so no level change is raised here.
	public event PlayerMPIntHandler OnLevelChanged;

	public float respawnDelay = 3.0f;
	public float respawnInvincibleTime = 3.0f;

	private Stats playerStats;

	private void Awake()
	{
		playerStats = GetComponent<Stats>();
		PhotonView pv = PhotonView.Get(this);

		// ArenaManager.SortPlayersByKills and Bioscanner find a player by his name, then take the child "Player".
		transform.parent.gameObject.name = pv.owner.name;

		// The shooter id sent with every hit: Stats credits the kill to the KillCounterMP of this view.
		foreach (AutoFire autoFire in GetComponentsInChildren<AutoFire>(true)) {
			autoFire.playerPhotonViewID = pv.viewID.ID;
		}

		playerStats.OnDied += HandlePlayerStatsOnDied;
	}

	private void Start()
	{
		if (OnPlayerSpawned != null) {
			OnPlayerSpawned(this);
		}
	}

	// Stats raises OnDied only on the owner's client.
	private void HandlePlayerStatsOnDied(Stats stats)
	{
		SendMessage("OnPlayerDied", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(Respawn());
	}

	private IEnumerator Respawn()
	{
		yield return new WaitForSeconds(respawnDelay);

		PlayerSpawnManagerMP.instance.Spawn(transform.parent.gameObject);

		// The HUD first, so that it shows the health and armor that Stats restores.
		HUDControllerMP hud = HUDControllerMP.Instance;
		if (hud != null) {
			hud.SendMessage("OnPlayerRespawned", SendMessageOptions.DontRequireReceiver);
		}
		SendMessage("OnPlayerRespawned", SendMessageOptions.DontRequireReceiver);

		if (PlayerSettingsManagerMP.Instance.invicibleOnRespawn) {
			playerStats.IsInvincible = true;
			BroadcastMessage("ColorOnPlayerRespawned", SendMessageOptions.DontRequireReceiver);
			Invoke("EndRespawnInvincibility", respawnInvincibleTime);
		}
	}

	private void EndRespawnInvincibility()
	{
		playerStats.IsInvincible = false;
	}

	public Stats Stats {
		get {
			return playerStats;
		}
	}
}
