// The engine's part for the boot scene: the objects the scene holds, with the fields it sets, woken together as a scene
// load wakes them (Bootstrap last, since it looks the others up in its Awake). Every address points at this machine.
using UnityEngine;

public static class BootScene
{
	public static void Load()
	{
		var camera = Hold<Camera>("Main Camera");
		camera.tag = "MainCamera";
		Hold<NetworkManager>("NetworkManager").pingEndpoint = "127.0.0.1";
		Hold<DataManager>("DataManager");
		Hold<LocalizationManager>("LocalizationManager");
		// the ad switches serve the later scenes: AdNetworkManager sits on the object that Bootstrap keeps through level loads
		Hold<AdNetworkManager>("Bootstrap").configurationEndpoint = "";
		Hold<GloryManager>("GloryManager");
		Hold<VirtualGoodsManager>("VirtualGoodsManager").remoteXMLDataURL = "";
		Hold<PlayHavenManager>("PlayHavenManager");
		held["Bootstrap"].AddComponent<Bootstrap>();
		foreach (string name in new[] { "Main Camera", "NetworkManager", "DataManager", "LocalizationManager", "GloryManager", "VirtualGoodsManager", "PlayHavenManager", "Bootstrap" })
		{
			held[name].SetActive(true);
		}
		held.Clear();
	}

	static System.Collections.Generic.Dictionary<string, GameObject> held = new System.Collections.Generic.Dictionary<string, GameObject>();

	// an object of the scene, asleep until the whole scene is there
	static T Hold<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		held[name] = go;
		return go.AddComponent<T>();
	}
}
