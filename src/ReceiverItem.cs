/*
 * One receiver of a SignalSender: after delay seconds its action is sent as a message to the receiver.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ReceiverItem
{
	public GameObject receiver;
	public string action = "OnSignal";
	public float delay;

	public IEnumerator SendWithDelay( MonoBehaviour sender )
	{
		yield return new WaitForSeconds( delay );
		if( receiver )
		{
			receiver.SendMessage( action );
		}
		else
		{
			Debug.LogWarning( "No receiver of signal \"" + action + "\" on object " + sender.name + " (" + sender.GetType().Name + ")", sender );
		}
	}
}
