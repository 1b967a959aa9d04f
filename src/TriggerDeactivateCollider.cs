/*
 * When an object tagged Player enters this trigger, a coroutine waits deactivateDelay seconds and
 * then deactivates that object's whole game object.
 */
using UnityEngine;
using System.Collections;

public class TriggerDeactivateCollider : MonoBehaviour
{
    public float deactivateDelay = 0.5f;

    void OnTriggerEnter( Collider collider )
    {
        if( collider.gameObject.tag == "Player" )
        {
            StartCoroutine( Deactivate( collider.gameObject ) );
        }
    }

    IEnumerator Deactivate( GameObject go )
    {
        yield return new WaitForSeconds( deactivateDelay );
        go.SetActive( false );
    }
}
