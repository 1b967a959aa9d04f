/*
 * The sounds of impacts by surface: the scene's manager lists a bullet hit sound for each physic material, and a
 * default for the rest. Without a manager in the scene there is no sound.
 */
using UnityEngine;

public class MaterialImpactManager : MonoBehaviour
{
	[System.Serializable]
	public class MaterialImpact
	{
		public PhysicMaterial physicMaterial;
		public AudioClip bulletHitSound;
	}

	public MaterialImpact[] materials;
	public AudioClip defaultBulletHitSound;

	private static MaterialImpactManager instance;

	void Awake()
	{
		instance = this;
	}

	public static AudioClip GetBulletHitSound( PhysicMaterial material )
	{
		if( instance == null )
		{
			return null;
		}
		foreach( MaterialImpact impact in instance.materials )
		{
			if( impact.physicMaterial == material && material != null )
			{
				return impact.bulletHitSound;
			}
		}
		return instance.defaultBulletHitSound;
	}
}
