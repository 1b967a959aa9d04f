/*
 * Moves the bullet along its forward axis each frame. It is removed through Spawner.Destroy once
 * its lifetime passes or dist drops below zero.
 */
using UnityEngine;

public class SimpleBullet : MonoBehaviour
{
	public float speed = 10;
	public float lifeTime = 0.5f;
	
	public float dist = 10000;
	
	private float spawnTime;
	
	private Transform tr;
	
	void OnEnable()
	{
		tr = transform;
		spawnTime = Time.time;
		// A dist of 10000 means no custom distance. Any other value is sent to other clients, and
		// OnDisable restores 10000.
		if(PhotonNetwork.connected && dist != 10000.0f)
			PhotonView.Get(this).RPC("UpdateBulletDistance", PhotonTargets.Others, dist);
	}
	
	void OnDisable()
	{
		dist = 10000;
	}
	
	void Update()
	{
		float move = speed * Time.deltaTime;
		tr.position += tr.forward * move;
		dist -= move;
		
		if (Time.time > (spawnTime + lifeTime) || dist < 0) {
			Spawner.Destroy(gameObject);
		}
	}

	[RPC]
	void UpdateBulletDistance(float distance)
	{
		dist = distance;
	}
}
