/*
 * Counts one player's kills. Each change raises OnNumKillsChanged and sends the new total by RPC
 * to the other clients. OnKilledEnemy adds one, OnKilledSelf subtracts one, OnGameHalted resets
 * the count, and remote copies take the value from SyncKillsOverNetwork.
 */
using UnityEngine;

public class KillCounterMP : MonoBehaviour {
	
	public delegate void KillCounterMPHandler (KillCounterMP playerKillCounter);
	public event KillCounterMPHandler OnNumKillsChanged;
	
	public int Kills{
		get;
		set;
	}
	
	private PhotonView pv;
	
	private void Awake() {
		pv = PhotonView.Get(this);
	}
	
	private void OnKilledEnemy() {
		++Kills;
		
		if(OnNumKillsChanged != null) {
			OnNumKillsChanged( this );
		}
		
		pv.RPC( "SyncKillsOverNetwork", PhotonTargets.Others, Kills );
	}
	
	private void OnKilledSelf() {
		// Nothing clamps the count here, so it can fall below zero.
		--Kills;
		
		if(OnNumKillsChanged != null) {
			OnNumKillsChanged( this );
		}
		
		pv.RPC( "SyncKillsOverNetwork", PhotonTargets.Others, Kills );
	}
	
	private void OnGameHalted() {
		Kills = 0;
		
		if(OnNumKillsChanged != null) {
			OnNumKillsChanged( this );
		}
		
		pv.RPC( "SyncKillsOverNetwork", PhotonTargets.Others, Kills );
	}
	
	private void OnGameOver() {
		// Resends the current count without changing it.
		pv.RPC( "SyncKillsOverNetwork", PhotonTargets.Others, Kills );
	}
	
	[RPC]
	private void SyncKillsOverNetwork(int kills) {
		Kills = kills;
	}
	
}
