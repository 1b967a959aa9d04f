/*
 * Loads sceneToLoad delay seconds after the first Player-tagged collider enters. Before that it
 * sends UpdatePlayerProgress with the scene name to this object's components.
 */
using UnityEngine;

public class TriggerToLoadScene : MonoBehaviour 
{
	public string sceneToLoad;
    public float delay = 1.0f;
    private bool isTriggered;

    void Awake() 
    {
        Collider collider = GetComponent<Collider>();
        if(collider)
        {
            collider.isTrigger = true;
            // An empty scene name leaves the collider disabled, so the trigger never fires.
            collider.enabled = sceneToLoad.Length > 0;
        }
        else if (Debug.isDebugBuild)
        {
            Debug.LogError("collider is not attached to game object");
        }
    }

    void OnTriggerEnter( Collider collider )
    {
        if(collider.gameObject.tag == "Player")
        {
            // Keeps entries during the delay from queueing more loads.
            if (!isTriggered)
            {
                isTriggered = true;
			    gameObject.SendMessage("UpdatePlayerProgress",sceneToLoad);            
			    Invoke("Bye", delay);
            }
        }	    
    }

    void Bye()
    {
        Application.LoadLevel(sceneToLoad);
    }   
}
