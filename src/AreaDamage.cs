/*
 * Damages players or enemies with the matching tags inside its trigger, once on entry and then
 * every timeBetweenDamage seconds while they stay. The wait is counted down in physics steps. A
 * single timer is shared by all targets, so one target entering or leaving resets it for everyone
 * inside. Each hit also plays the sound unless the target is invincible.
 */
using UnityEngine;

/// <summary>
/// Toxic cloud / fire damage that extends off an offset.
/// Usually applied for some scene traps or beneficial items.
/// Configure everything from Inspector.
/// </summary>
public class AreaDamage : MonoBehaviour {
    public WeaponType weaponType = WeaponType.Chemical;
    public float damage = 5;
    public float timeBetweenDamage = 1;
    public bool affectPlayer = true;
    public bool affectEnemy = true;

    private float timer = 0;
    public AudioSource audioSource;

    /// <summary>
    /// Reset runs when the component is added or reset in the editor. It makes the collider a
    /// trigger so that the enter, stay and exit callbacks fire.
    /// </summary>
    void Reset() {
        collider.isTrigger = true;
    }

    void OnTriggerEnter(Collider collider) {
        if ((affectPlayer && collider.gameObject.tag == "Player") ||
             affectEnemy && collider.gameObject.tag == "Enemy") {
            timer = timeBetweenDamage;

            Stats stats = collider.GetComponentInChildren<Stats>();
            if (stats) {
                stats.OnDamage(damage, -transform.position, weaponType, PhotonNetwork.connected ? -1 : 0);
                if (!stats.invincible && audioSource)
                    audioSource.Play();
            }
        }
    }

    void OnTriggerStay(Collider collider) {
        if ((affectPlayer && collider.gameObject.tag == "Player") ||
             affectEnemy && collider.gameObject.tag == "Enemy") {
            // For example, with timeBetweenDamage of 1 and a fixed step of 0.02, about fifty stay
            // calls pass between hits.
            timer -= Time.fixedDeltaTime;
            if (timer <= 0) {
                timer = timeBetweenDamage;

                Stats stats = collider.GetComponentInChildren<Stats>();
                if (stats) {
                    stats.OnDamage(damage, -transform.position, weaponType, PhotonNetwork.connected ? -1 : 0);
                    if (!stats.invincible && audioSource)
                        audioSource.Play();
                }
            }
        }
    }

    void OnTriggerExit(Collider collider) {
        if ((affectPlayer && collider.gameObject.tag == "Player") ||
             affectEnemy && collider.gameObject.tag == "Enemy") {
            timer = 0;
        }
    }
}
