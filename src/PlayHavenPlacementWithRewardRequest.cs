/*
 * A trigger volume that requests PlayHaven content when a collider enters it. Any reward PlayHaven
 * hands back is granted through the virtual goods manager.
 */
using UnityEngine;
using PlayHaven;
using VirtualGoodsFramework;

public class PlayHavenPlacementWithRewardRequest : MonoBehaviour 
{
	private PlayHavenContentRequester contentRequester;
	
	private void Awake() 
	{	
		gameObject.layer = LayerMask.NameToLayer("Player");
		contentRequester = GetComponent<PlayHavenContentRequester>();
	}
	
	private void OnTriggerEnter(Collider collider) 
	{
		contentRequester.Request();
	}
	
	/// <summary>
	/// The reward is matched to a good by reward.name and given in reward.quantity. If the manager
	/// or the good is missing, the reward is dropped, and an error is logged in debug builds only.
	/// </summary>
	private void OnPlayHavenRewardGiven (Reward reward)
	{
		VirtualGoodsManager vgm = VirtualGoodsManager.instance;
		if (vgm) {
			VirtualGood good = vgm.FindGoodByName(reward.name);
			if (good != null) {
				good.Give(reward.quantity);
			
				if (Debug.isDebugBuild) {
					Debug.Log(string.Format("Reward given: item={0}, quanity={1}", reward.name, reward.quantity));  
				}
			} else if (Debug.isDebugBuild) {
				Debug.LogError("Unable to locate good with name = " + reward.name);
			}
		} else if (Debug.isDebugBuild) {
			Debug.LogError("Unable to locate virtual goods manager");
		}
	}	
}
