/*
 * Deals chemical damage over time to whatever Stats enters this trigger. Each tick removes the
 * larger of minDamagePerTick and the health at entry divided by numTicks, until the object leaves
 * or its health reaches zero.
 */
using UnityEngine;
using System.Collections;

public class TriggerPlayerDeathTrapDOT : MonoBehaviour
{
    public float minDamagePerTick = 20;
    public int numTicks = 5;
    public float tickTime = 1;

    private Stats stats;
    private YieldInstruction tickYieldTime;
    private bool doApplyDamage;
    private int playerID;

    private void Awake() 
    {
        tickYieldTime = new WaitForSeconds( tickTime );
    }

    private void OnTriggerEnter( Collider collider )
    {
        stats = collider.transform.GetComponentInChildren<Stats>();
        if(stats)
        {
            StartCoroutine( ApplyDamage( stats ) );
        }
    }

    private void OnTriggerExit( Collider collider )
    {
        // Clears one flag shared by every running damage coroutine, so any exit ends all of them.
        doApplyDamage = false;
    }

    private IEnumerator ApplyDamage( Stats stats )
    {
        doApplyDamage = true;
        bool connected = PhotonNetwork.connected; // moved this out of the while loop to see if PhotonNetwork.connected gets called twice in one frame (a bug in the SDK)
        if ( connected ) playerID = PhotonView.Get( stats ).viewID.ID;
        // Computed once on entry. With 250 health and 5 ticks each tick is 50. With 60 health,
        // 60/5 = 12 is below the 20 minimum, so 20 is used.
        float amtToApplyPerTick = Mathf.Max( this.minDamagePerTick, stats.health / numTicks );
        while( doApplyDamage && stats.health > 0 )
        {
            if ( connected )
                stats.OnDamage( amtToApplyPerTick, Vector3.down, WeaponType.Chemical, playerID ); // added playerID to fix the fact that the room owner would have an ID of '0'.
            else
                stats.OnDamage( amtToApplyPerTick, Vector3.down, WeaponType.Chemical );
            yield return tickYieldTime;
        }
    }
}
