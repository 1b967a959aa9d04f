/*
 * Raises an enemy's level, health, melee damage, accuracy and ranged damage once from the player's
 * level, then removes itself. Each stat gains curve(level) times its base value, so a curve value
 * of 0.5 turns 100 health into 150. If no player exists when the component is enabled, scaling
 * waits for the player-spawned event.
 */
using UnityEngine;

[RequireComponent( typeof( Enemy ) )]
public class ScaleEnemyDifficulty : MonoBehaviour
{
	public AnimationCurve levelCurve;
	public AnimationCurve healthCurve;
	public AnimationCurve meleeDamageCurve;
	public AnimationCurve rangedDamageCurve;
	public AnimationCurve meleeAccuracyCurve;
	public int startLevel = 1;

	private void Reset()
	{
		Enemy enemy = GetComponent<Enemy>();
		// The default level curve maps enemy.level to 0 and 200 to 200 + enemy.level. The other
		// curves run from 0 at level 1 to their maximum at 200.
		levelCurve = AnimationCurve.Linear( enemy.level, 0, 200, 200 + enemy.level );
		healthCurve = AnimationCurve.Linear( 1, 0, 200, 10 );
		meleeDamageCurve = AnimationCurve.Linear( 1, 0, 200, 2 );
		rangedDamageCurve = AnimationCurve.Linear( 1, 0, 200, 2 );
		meleeAccuracyCurve = AnimationCurve.Linear( 1, 0, 200, 2 );
	}

	private void OnEnable()
	{
		QualifiedByPlayerLevel qualifier = GetComponent<QualifiedByPlayerLevel>();
		if( qualifier != null )
		{
			// A PlayerMustBeAtLeast qualifier raises startLevel to its required player level.
			if( startLevel < qualifier.what )
			{
				if( qualifier.levelIs == QualifiedByPlayerLevel.AreOrLess.PlayerMustBeAtLeast )
					startLevel = qualifier.what;
			}
		}
		Player player = FindObjectOfType( typeof( Player ) ) as Player;
		if( player != null )
		{
			Scale( player );
		}
		else
		{
			Player.OnPlayerSpawned += HandlePlayerOnPlayerSpawned;
		}
	}

	private void OnDisable()
	{
		Player.OnPlayerSpawned -= HandlePlayerOnPlayerSpawned;
	}

	private void Scale( Player player )
	{
		float playerLevel = player.Level;

		Enemy enemy = GetComponent<Enemy>();

		Stats stats = GetComponent<Stats>();

		// Above startLevel, the level comes from the curve plus one, so a curve value of 7.6
		// truncates to 7 and gives level 8; otherwise startLevel is used.
		if( playerLevel > startLevel )
			enemy.level = (int)levelCurve.Evaluate( playerLevel ) + 1;
		else
			enemy.level = startLevel;

		stats.maxHealth = stats.maxHealth + healthCurve.Evaluate( enemy.level ) * stats.maxHealth;
		stats.health = stats.maxHealth;

		enemy.MeleeDamage = enemy.MeleeDamage + meleeDamageCurve.Evaluate( enemy.level ) * enemy.MeleeDamage;
		// Clamped so that accuracy stays between 0 and 1.
		enemy.MeleeAccuracy = Mathf.Clamp01( enemy.MeleeAccuracy + meleeAccuracyCurve.Evaluate( enemy.level ) * enemy.MeleeAccuracy );

		if( enemy.attackType == Enemy.AttackType.Mixed ||
			enemy.attackType == Enemy.AttackType.Ranged )
		{
			AutoFire[] autoFire = enemy.GetComponentsInChildren<AutoFire>();
			foreach( AutoFire fire in autoFire )
			{
				fire.damagePerSecond = fire.damagePerSecond + rangedDamageCurve.Evaluate( enemy.level ) * fire.damagePerSecond;
			}

			AutoFireMultiMuzzle[] fires = enemy.GetComponentsInChildren<AutoFireMultiMuzzle>();
			foreach( AutoFireMultiMuzzle fire in fires )
			{
				fire.damagePerSecond = fire.damagePerSecond + rangedDamageCurve.Evaluate( enemy.level ) * fire.damagePerSecond;
			}
		}

		// Removing the component ensures the stats are multiplied only once.
		Destroy( this );
	}

	private void HandlePlayerOnPlayerSpawned( Player player )
	{
		// Unsubscribes first so that a later spawn doesn't scale the same enemy again.
		Player.OnPlayerSpawned -= HandlePlayerOnPlayerSpawned;
		Scale( player );
	}
}
