/*
 * Moves a bullet forward each frame, removes it once its lifetime or remaining distance runs out,
 * and on touching a non-trigger collider applies damage and impulse before playing a sound. Awake
 * decides once whether networking is active. Start then reads the shooter's view ID from the
 * instantiation data, and remote copies become kinematic so that only the owning client drives
 * their physics. On destruction every client hides the renderers, but only the owner removes the
 * networked object.
 */
using System;
using UnityEngine;

public class RealBullet : MonoBehaviour 
{
	public WeaponType weaponType;	
	public Renderer[] renderers;
	
	public float speed = 10;
	public float lifeTime = 0.5f;
	
    [NonSerialized]
    [HideInInspector]
    public float dist = 10000;
    [NonSerialized]
    [HideInInspector]
    public float damage = 20;
    [NonSerialized]
    [HideInInspector]
    public float hitSoundVolume = .5f;
    [NonSerialized]
    [HideInInspector]
    public float hitForce = 20;
	
	protected float spawnTime;
	protected Transform tr;
    
    protected PhotonView pv;
    protected bool connected;
    public int playerPhotonViewID { get; set; }
    
    protected Collider hitCollider;
    protected Vector3 correctBulletPosition;
    protected Quaternion correctBulletRotation;

    protected virtual void Awake()
    {
        connected = PhotonNetwork.connected;
        if (connected) pv = PhotonView.Get(this);
    }

    protected virtual void Start()
    {
        if (connected)
        {   playerPhotonViewID = (int)pv.instantiationData[0];  // the viewID of the player firing this one!

            correctBulletPosition = transform.position;
            correctBulletRotation = transform.rotation;

            if (!pv.isMine)
            {
                rigidbody.isKinematic = true;
                rigidbody.useGravity = false;
            }
        }
    }
	
	protected virtual void OnEnable()
	{
		tr = transform;
		spawnTime = Time.time;
	}

    protected virtual void Update()
    {
        tr.position += tr.forward * speed * Time.deltaTime;
        dist -= speed * Time.deltaTime;
        if (Time.time > spawnTime + lifeTime || dist < 0)
            DestroySelf(false);
    }

    protected virtual void OnTriggerEnter(Collider collider)
	{
		if(collider.isTrigger) return;

        // Online, only the owner applies damage and force, so each hit is counted once. Offline,
        // the local copy always applies them.
        if ((connected && pv.isMine) || !connected)
        {
            if (collider.tag == "Enemy" || collider.tag == "Player")
            {
                Stats st = collider.GetComponent<Stats>();
                if (st && !st.invincible)
                {
                    if (connected)
                        st.OnNetworkDamage(damage, -tr.forward, weaponType, playerPhotonViewID, PhotonView.Get(st).viewID.ID);
                    else 
                        st.OnDamage(damage, -tr.forward, weaponType);
                }

                if (hitForce > 0 && collider.rigidbody)
                {
                    Vector3 addedForce = transform.forward * hitForce;
                    collider.rigidbody.AddForceAtPosition(addedForce, collider.transform.position, ForceMode.Impulse);
                }
            }
        }
		
		hitCollider = collider;
		PlayAudio(collider.transform.position);
		// Passing true makes the owner wait two seconds after hiding the renderers before
		// destroying the networked object.
		DestroySelf(true);
	}
	
	protected virtual void PlayAudio(Vector3 whereAt)
	{
		AudioClip	hitSound = MaterialImpactManager.GetBulletHitSound(hitCollider.sharedMaterial);
		if(hitSound != null)
		    AudioSource.PlayClipAtPoint(hitSound, whereAt, hitSoundVolume);
	}

    protected virtual void DestroySelf(bool wait)
    {
        if (connected)
        {
            // Hiding the renderers and stopping the bullet on every client makes it vanish at once,
            // and hit or move no more, even though only the owner calls the network destroy.
            foreach (Renderer r in renderers) r.enabled = false;
            collider.enabled = false;
            enabled = false;

            if (pv.isMine) Invoke("DestroyIt", wait ? 2 : 0);
        }
        else GameObject.Destroy(gameObject);
    }

    protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
        }
        else
        {
            correctBulletPosition = (Vector3)stream.ReceiveNext();
        }
    }

    protected virtual void DestroyIt()
    {
        PhotonNetwork.Destroy(gameObject);
    }
}
