using UnityEngine;
using System.Collections;

public class HQEncounter1 : MonoBehaviour 
{
	public GameObject boss;
	public DoorController exitDoor;
	public Collider blocker;
	public Transform bossEscapeDestination;
	public MonoBehaviour nextEncounter;
	public float bossHealthPercentToAdvance = .25f;
	public float nextEncounterDelay = 5f;
	
	private Stats bossStats;
	private Enemy enemy;
	
	private Player player;
	private Stats playerStats;
	private NavMeshAgent navMeshAgent;
	
	private HUDController hud;
	
	private Bioscanner playerBioscanner;
	
	void Awake()
	{
		bossStats = boss.GetComponentInChildren<Stats>();
		enemy = boss.GetComponentInChildren<Enemy>();
		player = Player.Instance;
		playerBioscanner = player.GetComponent<Bioscanner>();
		playerStats = player.GetComponentInChildren<Stats>();
		navMeshAgent = boss.GetComponentInChildren<NavMeshAgent>();
		hud = HUDController.Instance;
	}
	
	void Start()
	{
		StartCoroutine( RunEncounter() );
	}
	
	private IEnumerator RunEncounter()
	{
		// listen for player being detected so the boss "powers up"
		enemy.OnPlayerDetected += HandleEnemyOnPlayerDetected;
		
		// wait till boss's health goes below the aforementioned percentage
		float healthTrigger = bossStats.health * bossHealthPercentToAdvance;
		while( playerStats.IsAlive && bossStats.health > healthTrigger )
		{
			yield return null;
		}
		
		// boss needs to leave
		if( playerStats.IsAlive )
		{
			bossStats.IsInvincible = true;
			
			// wait a little
			yield return new WaitForSeconds( 0.5f );
		
			// boss says something along the lines of "no one can kill me!"
			hud.Splat("\"I WILL NOT BE TERMINATED!\"", 2f, false);
			enemy.ForceStopEngage = true;
			
			// wait a little
			yield return new WaitForSeconds( 1f );
			
			// enable blocker to prevent player from following boss
			blocker.enabled = true;
			exitDoor.IsLocked = false;
			
			// wait a little
			yield return new WaitForSeconds( 1f );
			
			navMeshAgent.stoppingDistance = 0f;
			navMeshAgent.SetDestination( bossEscapeDestination.position );
			boss.BroadcastMessage( "OnChaseObject", bossEscapeDestination );
		
			// wait a little
			yield return new WaitForSeconds( 1f );
			
			// wait for boss to find path to prevent re-calculating once boss goes through the prescribed door
			while( navMeshAgent.remainingDistance > float.Epsilon )
			{
				yield return null;
			}
				
			// give player a head's up that he's got more opposition ahead
			hud.Splat("\"SICK HIM BOYS!\"", 2f, false);
			
			// boss reaches door
			boss.SetActive(false);
			
			// don't need the boss anymore
			if(playerBioscanner != null && playerBioscanner.enabled)
			{
				playerBioscanner.RemoveObjectFromTrack(boss);
			}
			
			// set off next encounter
			if(nextEncounter != null)
			{
				yield return new WaitForSeconds( nextEncounterDelay );
			
				nextEncounter.enabled = true;
			}
			
			// end this script
			this.enabled = false;
		}
		// player died
		else
		{
			hud.Splat("\"INTRUDER TERMINATED!\"", 2f, true);
		}
	}
	
	private void HandleEnemyOnPlayerDetected( Enemy enemy )
	{
		enemy.OnPlayerDetected -= HandleEnemyOnPlayerDetected;
		
		hud.Splat("\"YOU WILL PERISH!\"", 2f, false);
	}
}
