/*
 * Device that stays disabled until the player is inside its sphere trigger, whose radius is set to
 * sensorRange. While enabled, it turns toward the player each frame. It starts a firing coroutine
 * whenever the per-frame raycast hits a Player or Enemy collider. Bursts spend ammo from the
 * parent's Stats, and reloads restore it. When the component is disabled, the raycast stops and a
 * reload starts. OnKilled deactivates the object and reports the destruction to listeners and the
 * room.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (PerFrameRaycast))]
public class SentryGun : Device {
  public bool freeRotate = false;
  public int level = 1;
  public int baseXP = 10;
  public float sensorRange = 15f;
  public float rotateSpeed = 0.5f;
  public float fireRate = 0.25f;
  public float reloadTime = 2.0f;
  public int ammoPerBurst = 3;
  public float halfFOV = 10f;
  public bool reloadAtEndOfFireSequence = true;
  public AudioSource reloadAudioSource = null;
  
  public delegate void SentryGunHandler (SentryGun sentryGun);
  public static event SentryGunHandler OnSentryGunDestroyed = null;
  
  private GameObject muzzleFlash;
  private GameObject bulletSpawn;
  private YieldInstruction reloadTimeDelay;
  private PerFrameRaycast perFrameRaycast;
  private YieldInstruction fireRateDelay;
  public Status status = Status.On;
  private SphereCollider collider;
  private AudioSource audioSource;
  private RaycastHit hit;
  private AutoFire autoFire;
  private Transform target;
  private bool isFiring = false;
  private bool isReloading = false;
  private Stats stats;
  private FogOfWarRevealer fowRevealer;

  public enum Status {
    On, Off
  }
  
  // Use this for initialization
	void Awake () {
    base.Awake();
    muzzleFlash = transform.FindChild ("muzzleFlash").gameObject;
    bulletSpawn = transform.FindChild ("bulletSpawn").gameObject;
    perFrameRaycast = GetComponent<PerFrameRaycast> ();
    // The delays are built once here, so later edits to fireRate or reloadTime have no effect.
    reloadTimeDelay = new WaitForSeconds (reloadTime);
    fowRevealer = GetComponent<FogOfWarRevealer>();
    // Stats is read from the parent, so the gun must sit under an object that carries Stats.
    stats = transform.parent.GetComponent <Stats> ();
    autoFire = GetComponentInChildren<AutoFire> ();
    fireRateDelay = new WaitForSeconds (fireRate);
    audioSource = GetComponent <AudioSource> ();
    collider = GetComponent <SphereCollider> ();
    collider.radius = sensorRange;
    ToggleEffects (isFiring);
    enabled = false;
  }
	
	public int XP {
		// Example: level 3 with baseXP 10 gives 30.
		get { return (level * baseXP); }
	}
  
  void OnTriggerStay (Collider other) {
		// Using Stay instead of Enter lets the gun wake when status returns to On while the player
		// is already inside.
		if (!enabled && status == Status.On && other.tag == "Player") {
      enabled = true;
		}
	}
	
	void OnTriggerExit (Collider other) {
    if (other.tag == "Player") {
			enabled = false;
    }
	}
  
  void Start () {
    Player.Instance.Stats.OnDied += HandlePlayerInstanceStatsOnDied;
  }

  void HandlePlayerInstanceStatsOnDied (Stats stats) {
    collider.enabled = false;
    enabled = false;
    status = Status.Off;
  }
	
	// Update is called once per frame
	void Update () {
    Quaternion newRotation = Quaternion.LookRotation (target.position - transform.position);
    // rotateSpeed is a fixed fraction of the remaining angle per frame, so 0.5 halves the gap each
    // frame and the turn rate depends on frame rate.
    transform.rotation = Quaternion.Slerp (transform.rotation, newRotation, rotateSpeed);
    if (!freeRotate) {
      Vector3 euler = transform.eulerAngles;
      euler.x = 0f;
      euler.z = 0f;
      transform.eulerAngles = euler;
    }
    if (!isFiring && CanFire) {
      StartCoroutine (Fire ());
    }
	}
  
  void OnDestroy () {
    if (Player.Instance) {
      Player.Instance.Stats.OnDied -= HandlePlayerInstanceStatsOnDied;
    }
  }
  
  void OnEnable () {
    if (target == null) {
      target = Player.Instance.transform;
    }
    perFrameRaycast.enabled = true;
  }
  
  void OnDisable () {
    perFrameRaycast.enabled = false;
    if (fowRevealer) {
      fowRevealer.enabled = false;
    }
    // StartCoroutine cannot run on an inactive object, so no reload starts after OnKilled
    // deactivates it.
    if (!isReloading && gameObject.activeSelf) {
      StartCoroutine (Reload ());
    }
  }
  
  IEnumerator Fire () {
    isFiring = true;
    if (fowRevealer) {
      fowRevealer.enabled = true;
    }
    while (CanFire) {
      ToggleEffects (true);
      // Ammo is taken as the effects switch on. The effects stay on for one fireRate interval and
      // off for another, so 0.25 gives one burst every half second.
      stats.AmmoMod (-ammoPerBurst, true);
      yield return fireRateDelay;
      ToggleEffects (false);
      if (HasAmmo) {
        yield return fireRateDelay;
      } else {
        // The reload is awaited inside Fire, so isFiring stays true and Update cannot start a
        // second Fire meanwhile.
        yield return StartCoroutine (Reload());
      }
    }
    isFiring = false;
  }
  
  IEnumerator Reload () {
    isReloading = true;
    if (reloadAudioSource != null) {
      reloadAudioSource.Play ();
    }
    yield return reloadTimeDelay;
    stats.AmmoMod (100, false);
    isReloading = false;
  }
  
  void ToggleEffects (bool state) {
    bulletSpawn.SetActive (state);
    muzzleFlash.SetActive (state);
    if (state) {
      autoFire.OnStartFire ();
      audioSource.Play ();
    } else {
      autoFire.OnStopFire ();
      audioSource.Stop ();
    }
  }
  
  public override void Toggle () {
    base.Toggle();
  }
  
  private bool HasAmmo {
    // Reporting no ammo during a reload keeps Fire from shooting until the reload clears
    // isReloading.
    get { return stats.ammo >= ammoPerBurst && !isReloading; }
  }
  
  private bool CanFire {
    get {
      if (enabled && status == Status.On && HasAmmo) {
        hit = perFrameRaycast.GetHitInfo ();
        if (hit.collider != null) {
          if (hit.collider.tag == "Player" || hit.collider.tag == "Enemy") {
            return true;
          }
        }
      }
      return false;
    }
  }
  
  public void OnKilled () {
    StopCoroutine ("Fire");
    ToggleEffects (false);
    gameObject.SetActive (false);
    if (fowRevealer) {
      fowRevealer.enabled = false;
    }
    if (OnSentryGunDestroyed != null) {
      OnSentryGunDestroyed (this);
    }
    
    // When a RoomObject is present, the room is told directly and the flag marks that message as
    // already sent.
    RoomObject ro = GetComponent<RoomObject>();
    if (ro != null) {
      ro.room.RoomObjectDestroyed(ro);
      ro.destroyedMessageAlreadySent = true;
    }
  }
  
  void OnCircuitTurnedOn () {
    status = Status.On;
  }
  
  void OnCircuitTurnedOff () {
    // Disabling the component also runs OnDisable, which stops the raycast and starts a reload.
    status = Status.Off;
    enabled = false;
  }
}
