/*
 * Holds the match's starting values and exposes itself through the static Instance, which is set
 * in Awake. Awake also picks one texture at random. The integer Random.Range excludes its upper
 * bound, so TextureID is a valid index, but textures must hold at least one entry.
 */
using UnityEngine;

public class PlayerSettingsManagerMP : MonoBehaviour {
	public static PlayerSettingsManagerMP Instance;
	public Texture2D ActiveTexture { get; set; }
	public int TextureID { get; set; }

	public Texture2D[] textures;
	public int startingHealth = 100; 
	public int startingArmor = 25;
	public bool invicibleOnRespawn = true;
	public Weapon startingWeapon = Weapon.RapidFire;
	public int startingAmmoLoad = 100;

	public enum Weapon {
		Pistol, RapidFire, Shotgun, PlasmaRifle, GrenadeLauncher
	}

	public void Awake() {
		Instance = this;

		TextureID = Random.Range(0, textures.Length);
		ActiveTexture = textures[TextureID];
	}

	public Quaternion CameraRotation {
		get { return this.transform.rotation; }
	}
}
