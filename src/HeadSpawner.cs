/*
 * Copies the Enemy's XP once in Awake; SpawnHead spawns headPrefab at whereToSpawn and hands it
 * that value.
 */
using UnityEngine;

public class HeadSpawner : MonoBehaviour 
{
	public Transform whereToSpawn;
	public GameObject headPrefab;
	
	private int xp;

	void Awake()
	{
		Enemy enemy = GetComponent("Enemy") as Enemy;
		xp = enemy.XP;
	}
	
	private void SpawnHead()
	{
		GameObject go = Spawner.Spawn( headPrefab, whereToSpawn.position, whereToSpawn.rotation );
		
		Head head = go.GetComponent( "Head" ) as Head;
		head.XP = xp;
	}
}
