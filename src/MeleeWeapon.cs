/*
 * An enemy's melee hitbox: a trigger collider on its claw or blade. Enemy cocks it for the length of a swing;
 * the first time a cocked weapon touches the player it rolls accuracy once, hits him for damage natural
 * damage on success, and stays spent until the next swing. Enemy sets damage and accuracy (ScaleEnemyDifficulty
 * raises them with the enemy's level) and switches the collider off when the enemy dies.
 */
using UnityEngine;

public class MeleeWeapon : MonoBehaviour
{
	public float damage = 1.0f;
	public float accuracy = 1.0f;

	private bool cocked;

	public void Cock( bool cock )
	{
		cocked = cock;
	}

	void OnTriggerStay( Collider other )
	{
		if( !cocked || other.tag != "Player" )
		{
			return;
		}

		Stats stats = other.GetComponent<Stats>();
		if( stats == null )
		{
			return;
		}

		cocked = false;
		if( Random.value < accuracy )
		{
			Vector3 fromDirection = transform.position - other.transform.position;
			fromDirection.y = 0f;
			stats.OnDamage( damage, fromDirection.normalized, WeaponType.Natural );
		}
	}
}
