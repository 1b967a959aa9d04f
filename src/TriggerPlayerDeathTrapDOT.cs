/*
 * Deals chemical damage over time to whatever Stats enters this trigger. Each tick removes the
 * larger of minDamagePerTick and the health at entry divided by numTicks, until the object leaves
 * or its health reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerPlayerDeathTrapDOT : MonoBehaviour
{
    public float minDamagePerTick = 20;
    public int numTicks = 5;
    public float tickTime = 1;

    private Stats stats;
    private YieldInstruction tickYieldTime;
    private Dictionary<Stats, int> entries = new Dictionary<Stats, int>();
    private int entryCount;

    private void Awake() 
    {
        tickYieldTime = new WaitForSeconds( tickTime );
    }

    private void OnTriggerEnter( Collider collider )
    {
        stats = collider.transform.GetComponentInChildren<Stats>();
        if(stats)
        {
            entries[stats] = ++entryCount;
            StartCoroutine( ApplyDamage( stats, entryCount ) );
        }
    }

    private void OnTriggerExit( Collider collider )
    {
        // Ends the damage of the object that left; each entry's coroutine stops once it is not the object's latest.
        Stats left = collider.transform.GetComponentInChildren<Stats>();
        if(left)
            entries.Remove( left );
    }

    private IEnumerator ApplyDamage( Stats stats, int entry )
    {
        bool connected = PhotonNetwork.connected; // moved this out of the while loop to see if PhotonNetwork.connected gets called twice in one frame (a bug in the SDK)
        int playerID = connected ? PhotonView.Get( stats ).viewID.ID : 0;
        // Computed once on entry. With 250 health and 5 ticks each tick is 50. With 60 health,
        // 60/5 = 12 is below the 20 minimum, so 20 is used.
        float amtToApplyPerTick = Mathf.Max( this.minDamagePerTick, stats.health / numTicks );
        int latest;
        while( entries.TryGetValue( stats, out latest ) && latest == entry && stats.health > 0 )
        {
            if ( connected )
                stats.OnDamage( amtToApplyPerTick, Vector3.down, WeaponType.Chemical, playerID ); // added playerID to fix the fact that the room owner would have an ID of '0'.
            else
                stats.OnDamage( amtToApplyPerTick, Vector3.down, WeaponType.Chemical );
            yield return tickYieldTime;
        }
    }
}
