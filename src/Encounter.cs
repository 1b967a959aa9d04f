using UnityEngine;

public class Encounter : MonoBehaviour 
{
	/// <summary>
	/// The child objects containing the Enemy scripts
	/// </summary>
	public Enemy[] enemies;
	
	/// <summary>
	/// Devices to make do something when the encounter begins
	/// </summary>
	public Device[] devicesToTrigger;
	
	/// <summary>
	/// True when the Encounter starts - set when a collider of tag "Player" enters
	/// </summary>
	private bool encounterBegun;
	
	bool encounterComplete;
	
	void Awake()
	{
		enemies = gameObject.GetComponentsInChildren<Enemy>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		// check for Player tag
		if (other.gameObject.tag == "Player") {
			NotifyEnemies();
			encounterBegun = true;
		}
	}
	
	void NotifyEnemies()
	{
		foreach (Enemy enemy in enemies) {
			enemy.PlayerDetected();
		}
	}
	
	/// <summary>
	/// Whether or not the Encounter has been started
	/// </summary>
	public bool Started
	{
		get { return encounterBegun; }
	}
}
