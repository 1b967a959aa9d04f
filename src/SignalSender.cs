/*
 * Starts one delayed-send coroutine per receiver on the sender. With onlyOnce set, every call
 * after the first does nothing.
 */
using UnityEngine;

[System.Serializable]
public class SignalSender
{
	public bool onlyOnce;
	public ReceiverItem[] receivers;

	private bool hasFired;

	public void SendSignals( MonoBehaviour sender )
	{
		if( onlyOnce == false || ( onlyOnce == true && hasFired == false ) )
		{
			for( int i = 0; i < receivers.Length; i++ )
			{
				sender.StartCoroutine( receivers[ i ].SendWithDelay( sender ) );
			}
			// Set even when onlyOnce is false, so turning onlyOnce on later blocks any further
			// sends.
			hasFired = true;
		}
	}
}
