/*
 * Keeps this object (an enemy) in the level only for a player of the right level: with PlayerMustBeAtLeast his
 * level must be what or more, with PlayerMustBeAtMost what or less. Otherwise the object is switched off as
 * the level starts, before it counts in its room or mission. ScaleEnemyDifficulty starts an at-least enemy at
 * level what. If no player exists yet, the check waits for the player-spawned event.
 */
using UnityEngine;

public class QualifiedByPlayerLevel : MonoBehaviour
{
	public enum AreOrLess
	{
		PlayerMustBeAtLeast,
		PlayerMustBeAtMost
	}

	public int what = 1;
	public AreOrLess levelIs = AreOrLess.PlayerMustBeAtLeast;

	private void Awake()
	{
		Player player = FindObjectOfType( typeof( Player ) ) as Player;
		if( player != null )
		{
			Qualify( player );
		}
		else
		{
			Player.OnPlayerSpawned += HandlePlayerOnPlayerSpawned;
		}
	}

	private void OnDestroy()
	{
		Player.OnPlayerSpawned -= HandlePlayerOnPlayerSpawned;
	}

	private void Qualify( Player player )
	{
		bool qualified = ( levelIs == AreOrLess.PlayerMustBeAtLeast ) ? player.Level >= what : player.Level <= what;
		if( !qualified )
		{
			gameObject.SetActive( false );
		}
	}

	private void HandlePlayerOnPlayerSpawned( Player player )
	{
		Player.OnPlayerSpawned -= HandlePlayerOnPlayerSpawned;
		Qualify( player );
	}
}
