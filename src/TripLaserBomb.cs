/*
 * A bomb device. On OnLaserTripped it spawns an explosion and damages every Stats within
 * explosionRadius on damageLayers, scaled by damageCurve over distance. It then shakes the main
 * camera, shows the scorch marks after a delay, sends signalsOnDestroy and deactivates itself half
 * a second later. Circuit on and off messages arm and disarm it by toggling its audio, its
 * collider and objectsControlledByCircuit.
 */
using UnityEngine;

public class TripLaserBomb : Device
{
    public float damage = 100.0f;
    public float explosionRadius = 6.0f;
    public LayerMask damageLayers;
    public AnimationCurve damageCurve;
    public bool shakeCamera = true;
    public bool ignoreCameraDistanceForShake;
    public GameObject explosionPrefab;
    public Transform spawnExplosionAt;

    public float scorchShowDelay = 0.5f;

    public GameObject scorchMarkWallPrefab;
    public Transform scorchWallRef;
    public bool showWallScorchMark = true;
    [HideInInspector]
    public GameObject scorchMarkWall;

    public GameObject scorchMarkFloorPrefab;
    public Transform scorchFloorRef;
    public bool showFloorScorchMark = true;
    [HideInInspector]
    public GameObject scorchMarkFloor;

    public GameObject[] objectsControlledByCircuit;

    public SignalSender signalsOnDestroy;

    protected override void Awake()
    {
        base.Awake();

        // scorchFloorRef must be assigned whenever this flag and the prefab are both set, and the
        // same holds for scorchWallRef below.
        if (showFloorScorchMark && scorchMarkFloorPrefab)
        {
            // these will be shown when the bomb goes off.
            scorchMarkFloor = Instantiate(scorchMarkFloorPrefab, scorchFloorRef.position, scorchFloorRef.rotation) as GameObject;
            scorchMarkFloor.SetActive(false);
        }

        if (showWallScorchMark && scorchMarkWallPrefab)
        {
            // these will be shown when the bomb goes off.
            scorchMarkWall = Instantiate(scorchMarkWallPrefab, scorchWallRef.position, scorchWallRef.rotation) as GameObject;
            scorchMarkWall.SetActive(false);
        }
    }

    void OnLaserTripped()
    {
        Instantiate( explosionPrefab, spawnExplosionAt.position, spawnExplosionAt.rotation );        
        // The scorch marks are separate root objects created in Awake, so deactivating the bomb
        // does not hide them.
        Invoke("Deactivate", 0.5f);        

        // Each collider is handled on its own, so an object with several colliders in range can be
        // damaged more than once.
        Collider[] colliders = Physics.OverlapSphere( transform.position, explosionRadius, damageLayers );

        for( int i = 0; i < colliders.Length; i++ )
        {
            Stats stats = colliders[i].GetComponentInChildren<Stats>();
            if( stats )
            {                                
                // The curve is sampled with the raw distance in world units. For example, a target
                // 3 units away takes damage times the curve value at 3. The hit direction is the
                // bomb's backward axis.
                stats.OnDamage( damage * damageCurve.Evaluate( Vector3.Distance( colliders[i].transform.position, transform.position ) ), -transform.forward, WeaponType.Explosive );
            }
        }

        if( shakeCamera )
        {
            // The bomb position is passed only when distance should affect the shake.
            // DontRequireReceiver avoids an error if the camera has no ShakeNow handler.
            if( ignoreCameraDistanceForShake )
            {
                Camera.main.SendMessage( "ShakeNow", SendMessageOptions.DontRequireReceiver );
            }
            else
            {
                Camera.main.SendMessage( "ShakeNow", transform.position, SendMessageOptions.DontRequireReceiver );
            }
        }
		
		//show the scorch marks.
		Invoke ("ShowScorch", scorchShowDelay);

        // Send signals
        signalsOnDestroy.SendSignals(this);
    }

	void ShowScorch () {
		if (showFloorScorchMark && scorchMarkFloor) {
            scorchMarkFloor.SetActive(true);
        }

		if (showWallScorchMark && scorchMarkWall) {
            scorchMarkWall.SetActive(true);
        }
	}
	
    void Deactivate()
    {
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Arms the bomb. OnCircuitTurnedOff reverses exactly these three changes.
    /// </summary>
    void OnCircuitTurnedOn()
    {
        audio.Play();
        collider.enabled = true;

        foreach( GameObject go in objectsControlledByCircuit )
        {
            go.SetActive( true );
        }
    }

    void OnCircuitTurnedOff()
    {
        audio.Stop();
        collider.enabled = false;

        foreach( GameObject go in objectsControlledByCircuit )
        {
            go.SetActive( false );
        }
    }
}
