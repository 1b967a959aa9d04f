/*
 * Turret that aims at the Player-tagged collider that entered its sphere trigger. It fires through
 * an AutoFireMultiMuzzle while that target is within halfFOV degrees of its forward. Each burst
 * needs a raycast, limited to the trigger radius, that hits a Player or Enemy, and takes
 * ammoPerBurst from the parent's Stats. Fire loops while the target stays in view, reloading as
 * needed, and can reload once more at the end. Player death and a circuit-off message set status
 * Off.
 */
using UnityEngine;
using System.Collections;

public class Turret : MonoBehaviour {
  public bool freeRotate = false;
  public int level = 1;
  public int baseXP = 10;
  public float rotateSpeed = 5f;
  public float fireRate = 0.25f;
  public float reloadTime = 2.0f;
  public int ammoPerBurst = 3;
  public float halfFOV = 10f;
  public bool reloadAtEndOfFireSequence = true;
  public AudioSource reloadAudioSource = null;
  
  private YieldInstruction reloadTimeDelay;
  private YieldInstruction fireRateDelay;
  public Status status = Status.On;
  private SphereCollider collider;
  private AutoFireMultiMuzzle autoFire;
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
    fireRateDelay = new WaitForSeconds (fireRate);
    reloadTimeDelay = new WaitForSeconds (reloadTime);
    collider = GetComponent <SphereCollider> ();
    stats = transform.parent.GetComponent <Stats> ();
    autoFire = GetComponentInChildren<AutoFireMultiMuzzle> ();
    autoFire.firing = false;
    enabled = false;
    fowRevealer = GetComponent<FogOfWarRevealer>();
	}
  
  void Start () {
    Player.Instance.Stats.OnDied += HandlePlayerInstanceStatsOnDied;
  }

  void HandlePlayerInstanceStatsOnDied (Stats stats) {
    collider.enabled = false;
    enabled = false;
    status = Status.Off;
    StopCoroutine ("Fire");
  }
  
  void OnDestroy () {
    if (Player.Instance) {
      Player.Instance.Stats.OnDied -= HandlePlayerInstanceStatsOnDied;
    }
  }
  
	public int XP {
		get { return (level * baseXP); }
	}
  
  void OnTriggerEnter (Collider other) {
		// Any collider that enters enables the component, but only a Player-tagged one becomes the
		// target.
		enabled = true;
		if (other.tag == "Player") {
			target = other.gameObject.transform;
		}
	}
	
	void OnTriggerExit (Collider other) {
		if (other.tag == "Player") {
			enabled = false;
		}
	}

	void Update () {
		if (target != null && status == Status.On) {
			Quaternion newRotation = Quaternion.LookRotation (target.position - transform.position);
			// Scaling by Time.deltaTime keeps turning independent of frame rate. With rotateSpeed
			// 5, each frame covers about 5 × deltaTime of the remaining rotation.
			transform.rotation = Quaternion.Slerp (transform.rotation, newRotation, Time.deltaTime * rotateSpeed);
      if (!freeRotate) {
        Vector3 euler = transform.eulerAngles;
        euler.x = 0f;
        euler.z = 0f;
        transform.eulerAngles = euler;
      }
			if (!isFiring && CanSee (target)) { 
				StartCoroutine (Fire ());
			}
		}
	}
  
  private bool CanSee (Transform transformOfInterest) {
    Vector3 targetDirection = transformOfInterest.position - transform.position;
    if (!freeRotate) {
      targetDirection.y = 0f;
    }
    // The dot product is the cosine of the angle to forward, and it is compared with cos(halfFOV).
    // With 10 degrees the threshold is about 0.985, so targets within 10 degrees either side count
    // as seen. Without freeRotate, the height difference is ignored.
    float deltaAngle = Vector3.Dot (transform.forward, targetDirection.normalized);
    float minimumAngle = Mathf.Cos (Mathf.Deg2Rad * halfFOV);
    return deltaAngle >= minimumAngle;
  }
  
  IEnumerator Fire () {
    isFiring = true;
    if (fowRevealer) {
      fowRevealer.enabled = true;
    }
    while (status == Status.On && target != null && CanSee (target)) {
      // When the ray finds no suitable hit, no ammo is spent, but the loop still waits or reloads
      // below.
      if (CanFire) {
        autoFire.OnStartFire ();
        stats.AmmoMod (-ammoPerBurst, true);
        yield return fireRateDelay;
      }
      autoFire.OnStopFire ();
      // The test is strictly greater. With ammoPerBurst 3 and exactly 3 left, the turret reloads
      // instead of waiting for another burst.
      if (stats.ammo > ammoPerBurst) {
        yield return fireRateDelay;
      } else if (!isReloading) {
        yield return StartCoroutine (Reload ());
      }
    }
    // When reloadAtEndOfFireSequence is set, ammo is topped up once the target leaves view,
    // provided status is still On.
    if (reloadAtEndOfFireSequence && status == Status.On && !isReloading) {
      yield return StartCoroutine (Reload ());
    }
    isFiring = false;
    if (fowRevealer) {
      fowRevealer.enabled = false;
    }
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
  
  private bool HasAmmo {
    get { return stats.ammo >= ammoPerBurst; }
  }
  
  private bool CanFire {
    get {
      if (status == Status.On && HasAmmo) {
        RaycastHit hit;
        if (Physics.Raycast (transform.position, transform.forward, out hit, collider.radius)) {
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
    autoFire.OnStopFire ();
    gameObject.SetActive (false);
    if (fowRevealer) {
      fowRevealer.enabled = false;
    }
  }
  
  void OnCircuitTurnedOn () {
    status = Status.On;
  }
  
  void OnCircuitTurnedOff () {
    status = Status.Off;
    enabled = false;
  }
}
