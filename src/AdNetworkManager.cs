using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using System.IO;

public class AdNetworkManager : MonoBehaviour {
	private static AdNetworkManager instance = null;
	
	public bool playHaven = true;
	public bool chartBoost = false;
	public bool flurry = false;
	public bool tapJoy = false;
	
	public string configurationEndpoint = "";
	
	#region singleton
	public static AdNetworkManager Instance {
		get {
			if (!instance) {
				instance = FindObjectOfType(typeof(AdNetworkManager)) as AdNetworkManager;
			}
			
			return instance;
		}
	}
	#endregion
	
	/// <summary>
	/// Downloads the configuration from the server.
	/// </summary>
	/// <returns>Enumerator</returns>
	public IEnumerator DownloadConfiguration() {
		if (!String.IsNullOrEmpty(configurationEndpoint)) {
			WWW www = new WWW(configurationEndpoint);
			yield return www;
			
			if (www.error != null)
				Debug.LogError(www.error);
			else
				InitializeFromXML(www.text);
		}
	}
	
	private void InitializeFromXML(string xml) {
		TextReader reader = new StringReader(xml);
		
		XmlDocument xmlDocument = null;
		try {
			xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(reader);
			
			XmlNodeList elemList = xmlDocument.GetElementsByTagName("adnetworks");
			
			string enabledPlatform = "enabled_ios";
			#if UNITY_ANDROID
			enabledPlatform = "enabled_android";
			#endif
			
			foreach (XmlNode node in elemList) {
				foreach (XmlNode adNetworkNode in node.ChildNodes) {
					if (adNetworkNode.Name == "playhaven")
						playHaven = Convert.ToBoolean(adNetworkNode.Attributes[enabledPlatform].Value);
					else if (adNetworkNode.Name == "chartboost")
						chartBoost = Convert.ToBoolean(adNetworkNode.Attributes[enabledPlatform].Value);
					else if (adNetworkNode.Name == "flurry")
						flurry = Convert.ToBoolean(adNetworkNode.Attributes[enabledPlatform].Value);
					else if (adNetworkNode.Name == "tapjoy")
						tapJoy = Convert.ToBoolean(adNetworkNode.Attributes[enabledPlatform].Value);
				}
			}
		} catch (Exception exception) {
			Debug.LogWarning(exception.Message);
		} finally {
			reader.Close();
		}
	}
}
