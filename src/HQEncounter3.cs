/*
 * Sequences a guard fight after a 4 second intro. It makes the boss invincible, clears
 * invincibility on each guard and waits until every guard is dead or the player dies. If the
 * player survives, it enables nextEncounter after nextEncounterDelay and disables itself.
 */
using UnityEngine;
using System.Collections;

public class HQEncounter3 : MonoBehaviour 
{
	public GameObject[] enemies;
	public GameObject boss;
	private Stats bossStats;
	
	private Stats[] enemyStats;
	private Enemy[] enemyEnemies;
	
	private Player player;
	private Stats playerStats;
	private HUDController hud;
	
	public MonoBehaviour nextEncounter;
	public float nextEncounterDelay = 1;

	void Awake()
	{
		player = Player.Instance;
		playerStats = player.GetComponentInChildren<Stats>();
		bossStats = boss.GetComponentInChildren<Stats>();
		hud = HUDController.Instance;
		
		enemyStats = new Stats[ enemies.Length ];
		enemyEnemies = new Enemy[ enemies.Length ];
		for(int i = 0; i < enemies.Length; i++ )
		{
			enemyStats[i] = enemies[i].GetComponentInChildren<Stats>();
			enemyEnemies[i] = enemies[i].GetComponentInChildren<Enemy>();
		}
	}
	
	void Start()
	{
		StartCoroutine( RunEncounter() );
	}
	
	private IEnumerator RunEncounter()
	{
		yield return new WaitForSeconds( 4f );
		
		// Simple developer message
		hud.Splat("FIND THE GUARDS", 2f, false);
		
		// The boss stays invincible here; this script never turns that back off.
		bossStats.IsInvincible = true;
		
		// enable guards
		for(int i = 0; i < enemies.Length; i++ )
		{
			// enable shooting
			enemyStats[i].invincible = false;
		}
		
		// wait for them to die
		for(int i = 0; i < enemies.Length; i++ )
		{
			// Guards are awaited one after another; the player's death ends every remaining wait.
			while( playerStats.IsAlive && enemyStats[i].IsAlive )
			{
				yield return null;
			}
		}
		
		if( playerStats.IsAlive )
		{	
			// set off next encounter
			if(nextEncounter != null)
			{
				yield return new WaitForSeconds( nextEncounterDelay );
			
				nextEncounter.enabled = true;
			}
			
			// end this script
			this.enabled = false;
		}
	}
}
