/*
 * Creates hidden scorch marks at start. When OnKilled arrives, it places them on the ground under
 * the turret with a random yaw, spawns the destruction prefabs at the turret and disables the box
 * collider.
 */
using UnityEngine;

public class TurretDestruction : MonoBehaviour
{   
    public GameObject[] destructionPrefabs;
    public GameObject[] scorchMarkPrefabs;
    [System.NonSerialized]
    [HideInInspector]    
    public GameObject[] scorchMarks;
    public Collider box;    

    void Awake()
    {
        scorchMarks = new GameObject[scorchMarkPrefabs.Length];
        for( int i = 0; i < scorchMarkPrefabs.Length; i++ )
        {
            // Created at the origin and hidden, then moved into place only when the turret is
            // killed.
            scorchMarks[i] = Instantiate( scorchMarkPrefabs[i], Vector3.zero, transform.rotation ) as GameObject;
            scorchMarks[i].SetActive( false );
        }
    }

    void OnKilled()
    {
        // The closest bounds point to a spot 100 units below is the bottom of this collider's
        // bounds, directly under the pivot when the pivot lies inside the bounds horizontally.
        Vector3 closestPoint = collider.ClosestPointOnBounds( transform.position - Vector3.up * 100 );
        foreach( GameObject scorchMark in scorchMarks )
        {
            scorchMark.SetActive( true );
            scorchMark.transform.position = closestPoint + Vector3.up * 0.1f;

            Vector3 rot = Vector3.zero;
            rot.y = Random.Range( 0f, 90f );
            scorchMark.transform.eulerAngles = rot;
        }

        foreach( GameObject prefab in destructionPrefabs )
        {            
            Instantiate( prefab, transform.position + Vector3.up * 0.1f, transform.rotation );
        }

        if(box != null)
        {
            box.enabled = false;
        }
    }
}
