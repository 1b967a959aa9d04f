/*
 * Reports whether the network can be used by combining Unity's reachability state, a flag that
 * forces it to read as unreachable, and the result of the last ping run by the PingEndpoint
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class NetworkManager : MonoBehaviour 
{
	public bool maskNetworkReachable = false;
	public float maxAcceptablePing = 1;
	public string pingEndpoint = "74.125.224.72";
	
	/// <summary>
	/// False until a PingEndpoint run times out.
	/// </summary>
	private bool pingTimedOut = false;
	
	private static NetworkManager instance;
	public static NetworkManager Instance 
	{
	  get {
		  if (!instance)
			  instance = FindObjectOfType (typeof(NetworkManager)) as NetworkManager;

		  if (!instance)
		  {
			  Debug.LogError ("Unable to locate NetworkManager");
		  }

		  return instance;
	  }
	}
	
	public bool IsNetworkReachable 
	{
		get
		{
			bool isReachable = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
							   Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ;
				
			isReachable &= !this.maskNetworkReachable;
	
			return isReachable && !pingTimedOut;
		}
	}
	
	public IEnumerator PingEndpoint()
	{
		Ping ping = new Ping(this.pingEndpoint);
		
		float pingAttemptTime = 0;
		// Adds up frame time until the ping finishes or passes maxAcceptablePing seconds. With a
		// limit of 1 and 0.4-second frames, it stops at 1.2 and marks a timeout.
		while (!ping.isDone && pingAttemptTime <= this.maxAcceptablePing)
		{
			pingAttemptTime += Time.deltaTime;
			yield return null;
		}
	
		pingTimedOut = pingAttemptTime > this.maxAcceptablePing;
		if (Debug.isDebugBuild)
			Debug.Log("Endpoint ping attempt time: " + pingAttemptTime);
	}
	
	public bool PingTimedOut { get { return pingTimedOut; } }
}
