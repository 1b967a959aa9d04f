using UnityEngine;

public class MissionController : MonoBehaviour 
{
	private const float vitalityBonusMultiplier = 10f;
	private const float difficultyBonusMultiplier = .1f;
	
	public string currentMisson;
	public string nextMission;
	public bool loadNextMissionFromAssetBundle;
	
	private static MissionController instance;
	
	private int points;
	private int kills;
	private int pickups;
	private int heads;
	private int totalEnemies;
	private int totalPickups;
	private float Vs;		// starting vitality (player's health + armor)
	private float Vsa;		// starting vitality adjusted for items at start (player's health + armor - health/armor kits at start of game)
	private float Vt;		// total amount of damage taken
	private int Hs;			// heads player started the level with
	
	private Player player;
	private Stats playerStats;
	
	[HideInInspector] public HUDController hudController;

	public static MissionController Instance
	{
		get
		{	
			if( !instance)
			{
				instance = FindObjectOfType( typeof( MissionController ) ) as MissionController;
			}
			return instance;
		}
	}
	
	void Start()
	{
		player = Player.Instance;
		playerStats = player.GetComponent<Stats>();
		Vs = playerStats.health + playerStats.armor;
		Vsa = Vs;
		Hs = player.Heads;
		
		// Listen out for kits being used so we can subtract their value from Vsa.
		PlayerVitalityKitHandler.OnHealthKitUsed += HandlePlayerVitalityKitHandlerOnHealthKitUsed;
		PlayerVitalityKitHandler.OnArmorKitUsed += HandlePlayerVitalityKitHandlerOnArmorKitUsed;
		
		if( hudController == null )
		{
			hudController = FindObjectOfType(typeof(HUDController)) as HUDController;
		}
		
		if( enabled )
		{
			hudController.ShowMissionBrief();
		}
	}
	
	void OnDestroy()
	{
		PlayerVitalityKitHandler.OnHealthKitUsed -= HandlePlayerVitalityKitHandlerOnHealthKitUsed;	
		PlayerVitalityKitHandler.OnArmorKitUsed -= HandlePlayerVitalityKitHandlerOnArmorKitUsed;	
	}
	
	public void FailMission()
	{
		hudController.ShowMissionFail();
	}
	
	// the message a level's MessageTrigger or signal sends when the mission is done
	public void CompletedMission()
	{
		CompletedMission( nextMission, loadNextMissionFromAssetBundle );
	}
	
	public void CompletedMission( string nextMission, bool loadMissionFromAssetBundle )
	{
		hudController.ShowMissionCompleted( currentMisson, nextMission, loadMissionFromAssetBundle );
	}
	
	// If armor kit was used, only take half the value off Vsa as the kit is worth double in armor rather than health
	private void HandlePlayerVitalityKitHandlerOnArmorKitUsed( float delta )
	{
		delta /= 2f;
		Vsa -= delta;
		Vt += delta;
	}
	
	private void HandlePlayerVitalityKitHandlerOnHealthKitUsed( float delta )
	{
		Vsa -= delta;
		Vt += delta;
	}
	
	public int Points
	{
		set
		{
			if( playerStats.IsInvincible == false )
			{
				points = value;
			}
		}
		
		get
		{
			return points;
		}
	}
	
	public int Kills
	{
		set
		{
			kills = value;
		}
		
		get
		{
			return kills;
		}
	}
	
	public int Heads
	{
		set
		{
			heads = value - Hs;
		}
		
		get
		{
			return heads;
		}
	}
	
	public int Pickups
	{
		set
		{
			pickups = value;
		}
		
		get
		{
			return pickups;
		}
	}
	
	public int TotalEnemies
	{
		set
		{
			totalEnemies = value;
		}
		
		get
		{
			return totalEnemies;
		}
	}
	
	public int TotalPickups
	{
		set
		{
			totalPickups = value;
		}
		
		get
		{
			return totalPickups;
		}
	}
	
	public float TotalDamageTaken
	{
		get{ return Vs + Vt - ( playerStats.health + 1f / playerStats.armorAbsorptionFactor * playerStats.armor); }
	}
	
	public int PointsVitalityBonus
	{
		get{ return (int)Mathf.Max( 0f, ( Vsa - TotalDamageTaken ) * vitalityBonusMultiplier ); }
	}
	
	public int PointsDifficultyBonus
	{
		get{ return (int)( (int)player.GameDifficulty * Points * difficultyBonusMultiplier );}
	}
}
