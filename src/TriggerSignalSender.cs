/*
 * Sends signals when a matching collider enters this trigger and exitSignals when one leaves. A
 * collider matches if triggerOnPlayer is set and it is tagged Player, or if its tag equals any
 * entry of otherTriggerTags. Enter and exit use the same test.
 */
using UnityEngine;

public class TriggerSignalSender : MonoBehaviour
{
    public string[] otherTriggerTags;
    public SignalSender signals;
    public SignalSender exitSignals;
    public bool triggerOnPlayer = true;

    private void OnTriggerEnter(Collider collider)
    {
        bool doTrigger = false;
        if (triggerOnPlayer && collider.gameObject.tag == "Player")
        {
            doTrigger = true;
        }
        else
        {
            // Also reached for Player-tagged colliders when triggerOnPlayer is false, so listing
            // Player here still matches them.
            foreach(string tag in otherTriggerTags)
            {
                if (collider.gameObject.tag == tag)
                {
                    doTrigger = true;
                    break;
                }
            }
        }

        if (doTrigger)
        {
            signals.SendSignals(this);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        bool doTrigger = false;
        if (triggerOnPlayer && collider.gameObject.tag == "Player")
        {
            doTrigger = true;
        }
        else
        {
            foreach (string tag in otherTriggerTags)
            {
                if (collider.gameObject.tag == tag)
                {
                    doTrigger = true;                    
                    break;
                }
            }
        }

        if (doTrigger)
        {            
            exitSignals.SendSignals(this);
        }
    }  
}
