/*
 * On the first ExplodeCave message, turns the listed renderers on or off and activates or
 * deactivates the listed game objects. Later calls only log in debug builds.
 */
using UnityEngine;

public class WarehouseCaveExplosionController : MonoBehaviour
{
    public Renderer[] objectsToShow;
    public Renderer[] objectsToHide;
    public GameObject[] objectsToEnable;
    public GameObject[] objectsToDisable;
    private bool done;

	void ExplodeCave () 
	{
        if( Debug.isDebugBuild )
        {
            Debug.Log( "Cave exploded!" );
        }

        // Makes the swap one-way, so repeated explosions cannot undo or redo it.
        if( !done )
        {
            done = true;
            foreach( Renderer r in objectsToShow )
            {
                r.enabled = true;
            }
            foreach( Renderer r in objectsToHide )
            {
                r.enabled = false;
            }
            foreach( GameObject go in objectsToEnable )
            {
                go.SetActive( true );
            }
            foreach( GameObject go in objectsToDisable )
            {
                go.SetActive( false );
            }
        }
	}
}
