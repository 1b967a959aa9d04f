/*
 * Forwards this renderer's OnBecameVisible and OnBecameInvisible callbacks to messageTarget, using
 * the chosen SendMessageOptions. Send reaches only that object's components, while Broadcast also
 * reaches its children.
 */
using UnityEngine;

public class VisibilityMessageRelay : MonoBehaviour 
{
	public enum Type { Send, Broadcast }

    public GameObject messageTarget;
    public Type messageType = Type.Send;
    public SendMessageOptions sendMessageOptions;

    void Awake() 
    {
        // The visibility callbacks come from a renderer on this object, so without one the relay
        // never fires.
        if (Debug.isDebugBuild && renderer == null)
        {
            Debug.LogError("object with VisibilityMessageRelay does not have a renderer component");
        }
    }
    
    void OnBecameVisible()
    {
        switch( messageType )
        {
            case Type.Send:
                messageTarget.SendMessage( "OnBecameVisible", sendMessageOptions );
                break;

            case Type.Broadcast:
                messageTarget.BroadcastMessage( "OnBecameVisible", sendMessageOptions );
                break;
        }
    }

    void OnBecameInvisible()
    {
        switch( messageType )
        {
            case Type.Send:
                // Invisible is forwarded only while the target itself is active, but visible is
                // always sent.
                if( messageTarget.gameObject.activeSelf )
                {
                    messageTarget.SendMessage( "OnBecameInvisible", sendMessageOptions );
                }
                break;

            case Type.Broadcast:
                if( messageTarget.gameObject.activeSelf )
                {
                    messageTarget.BroadcastMessage( "OnBecameInvisible", sendMessageOptions );
                }
                break;
        }
    }
}
