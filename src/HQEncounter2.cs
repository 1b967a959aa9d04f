/*
 * Runs a scripted ambush as a coroutine. It unlocks the exit door and sends each enemy,
 * invincible, to the destination with the same index. Once every enemy has arrived, it closes and
 * locks the door, disables the blocker, makes the enemies vulnerable and alerts them to the
 * player. It then waits until all enemies are dead or the player dies. On success it unlocks the
 * door and enables the next encounter after a delay.
 */
using UnityEngine;
using System.Collections;

public class HQEncounter2 : MonoBehaviour 
{
	public GameObject[] enemies;
	public Transform[] destinations;
	public DoorController exitDoor;
	public Collider blocker;
	public MonoBehaviour nextEncounter;
	public float nextEncounterDelay = 5f;
	
	private NavMeshAgent[] enemyNavAgents;
	private Stats[] enemyStats;
	private Enemy[] enemyEnemies;
	
	private Player player;
	private Stats playerStats;
	private HUDController hud;
	
	void Awake()
	{
		player = Player.Instance;
		playerStats = player.GetComponentInChildren<Stats>();
		hud = HUDController.Instance;
		
		// These arrays run parallel to enemies, and destinations must have at least as many
		// entries.
		enemyNavAgents = new NavMeshAgent[ enemies.Length ];
		enemyStats = new Stats[ enemies.Length ];
		enemyEnemies = new Enemy[ enemies.Length ];
		for(int i = 0; i < enemies.Length; i++ )
		{
			enemyNavAgents[i] = enemies[i].GetComponentInChildren<NavMeshAgent>();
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
		// open the exit door
		exitDoor.IsLocked = false;
		
		// send enemies to their take-up positions
		for(int i = 0; i < enemies.Length; i++ )
		{
			enemyNavAgents[i].speed = enemyEnemies[i].chaseSpeed;
			enemyNavAgents[i].stoppingDistance = 0f;
			enemyNavAgents[i].SetDestination( destinations[i].position );
			
			enemyStats[i].IsInvincible = true;
			
			enemies[i].BroadcastMessage("OnChaseObject", destinations[i] );
		}
		
		// This pause lets the agents compute their paths first, so that remainingDistance measures
		// a real path before it is polled.
		yield return new WaitForSeconds( 1f );
		
		// Arrivals are awaited in array order, so an enemy that arrives early simply waits for the
		// earlier ones.
		for(int i = 0; i < enemies.Length; i++ )
		{
			// give them a chance to line up for their shot
			while( enemyNavAgents[i].remainingDistance > .1f )
			{
				yield return null;
			}
	
			enemies[i].BroadcastMessage("OnStopWalking");
		}
		
		// close the exit door
		exitDoor.CloseDoor();
		exitDoor.IsLocked = true;
		blocker.enabled = false;
		
		// enable shooting
		for(int i = 0; i < enemies.Length; i++ )
		{
			// enable shooting
			enemyStats[i].IsInvincible = false;
			enemyEnemies[i].PlayerDetected();
		}
		
		hud.Splat("\"KILL THE INTRUDER!\"", 2f, false);
		
		// wait for them to die
		for(int i = 0; i < enemies.Length; i++ )
		{
			// Each enemy is awaited in turn; if the player dies, every remaining loop exits at
			// once.
			while( playerStats.IsAlive && enemyStats[i].IsAlive )
			{
				yield return null;
			}
		}
		
		// If the player died, the door stays locked and this script stays enabled.
		if( playerStats.IsAlive )
		{
			// open exit door
			exitDoor.IsLocked = false;
			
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
