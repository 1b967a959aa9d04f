using UnityEngine;
using System;
using System.Collections;

public class AssetBundleManager : MonoBehaviour {
	public string baseEndpointURL = "http://localhost";
	public bool downloadInEditor;
	public Asset[] assets;

	/// <summary>
	/// Added to the URLs of qualified assets only when it is not empty. Set it through Quality
	/// before loading so that URLs and cache checks agree.
	/// </summary>
	private string quality = string.Empty;
	private Hashtable assetBundles;
	private static AssetBundleManager instance;

	private static bool isUnityBasedCacheEnabled = false;

	public static AssetBundleManager Instance {
		get { 
			// Unity's object test also treats a destroyed manager as missing, so the scene is
			// searched again.
			if (!instance) {
				instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;
			}
			
			return instance;
		}
	}

	[Serializable]
	public class Asset {
		public string name;
		public bool qualified; // a quality level will be append to the end
		public int version;
		public bool cache = true;
		public bool unloadAfterDownload;

		[NonSerialized, HideInInspector]
		public AssetBundle bundle;
		
		/// <summary>
		/// Static, so it is one count shared by all assets. The manager raises it after loads and
		/// Unload lowers it.
		/// </summary>
		private static int numLoadedAssets;
		private bool isLoading;
				
		public static int NumLoadedAssets {
			get { return numLoadedAssets; }
			set { numLoadedAssets = value; }
		}

		/// <summary>
		/// Does nothing if no bundle is held, so a second call does not lower the count again.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) {
			if (bundle != null) {
				bundle.Unload(unloadAllLoadedObjects);
				bundle = null;
				--numLoadedAssets;

				if (Debug.isDebugBuild) {
					Debug.Log("asset unloaded from memory: " + name);
				}
			}
		}

		public bool IsLoaded { 
			get { return bundle != null; }
		}

		public bool IsInCache {
			get {
				if (cache) {
					string url = AssetBundleManager.Instance.GetAssetWebURL(this);
					// Looks up the same web URL and version that LoadFromCacheOrDownload uses, so
					// changing Quality changes the answer for qualified assets.
					return url.Length > 0 && Caching.IsVersionCached(url, version);
				}
				
				return false;
			}
		}
	}

	// event handling delegates 
	public delegate void AssetBundleManagerAssetLoadHandler(Asset asset, WWW www);
	public delegate void AssetBundleManagerAssetHandler(Asset asset);
	public delegate void AssetBundleManagerAssetErrorHandler(Asset asset, string error);
	public event AssetBundleManagerAssetLoadHandler OnAssetLoadStarted;
	public event AssetBundleManagerAssetHandler OnAssetLoadCompleted;
	public event AssetBundleManagerAssetErrorHandler OnAssetLoadError;

	void Awake() {
		// Builds the lookup used by FindAssetByName. With a duplicate name the first entry is kept
		// and later ones are left out; entries with no name are skipped.
		assetBundles = new Hashtable(assets.Length);

		foreach (Asset a in assets) {
			if (a.name.Length > 0) {
				if (assetBundles.ContainsKey(a.name)) {
					if (Debug.isDebugBuild) {
						Debug.LogError("Asset name in asset bundle manager is not unique: " + a.name);
					}
				} else {
					assetBundles.Add(a.name, a);
				}
			} else if (Debug.isDebugBuild) {
				Debug.LogError("Asset in asset bundle manager does not have a name");
			}
		}
	}

	public static bool DownloadFromWWWInEditor {
		get { return Instance.downloadInEditor; }
	}

	public static string Quality {
		get { return Instance.quality; }
		set { Instance.quality = value; }
	}

	private bool IsNetworkReachable {
		get { 
			return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
					Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork; 
		}
	}

	public bool IsAssetCached(string name) {
		Asset asset = FindAssetByName(name);
		if (asset != null) {
			return asset.IsInCache;
		}

		return false;
	}

	public Asset FindAssetByName(string name) {
		// A null, empty or unknown name returns null, and debug builds log an error.
		if (name != null && name.Length > 0 && assetBundles.Contains(name)) {
			return (Asset)assetBundles[name];
		}

		if (Debug.isDebugBuild) {
			Debug.LogError("Unable to locate an asset by name: " + name);
		}

		return null;

	}

	public string GetAssetWebURL(Asset asset) {
		string url = string.Empty;
		string platformPrefix = string.Empty;

		platformPrefix = "Android";

		if (platformPrefix.Length > 0) {
			if (asset.qualified && quality.Length > 0) {
				url = string.Format("{0}/{1}/{2}/{3}/{4}.unity3d", baseEndpointURL, platformPrefix, asset.version, quality, asset.name);	
			} else {
				url = string.Format("{0}/{1}/{2}/{3}.unity3d", baseEndpointURL, platformPrefix, asset.version, asset.name);
			}
		} else {
			if (asset.qualified && quality.Length > 0) {
				url = string.Format("{0}/{1}/{2}/{3}.unity3d", baseEndpointURL, asset.version, quality, asset.name);
			} else {
				url = string.Format("{0}/{1}/{2}.unity3d", baseEndpointURL, asset.version, asset.name);
			}
		}
		
		return url;
	}

	public string GetAssetEditorURI(Asset asset) {
		string uri = string.Empty;
		string platformPrefix = string.Empty;

		platformPrefix = "Android";
		
		if (platformPrefix.Length > 0) {
			if (asset.qualified && quality.Length > 0) {
				uri = string.Format("file://{0}/../AssetBundles/{1}/{2}/{3}.unity3d", Application.dataPath, platformPrefix, quality, asset.name);	
			} else {
				uri = string.Format("file://{0}/../AssetBundles/{1}/{2}.unity3d", Application.dataPath, platformPrefix, asset.name);	
			}
		} else if (asset.qualified && quality.Length > 0) {
			uri = string.Format("file://{0}/../AssetBundles/{1}/{2}.unity3d", Application.dataPath, quality, asset.name);	
		} else {
			uri = string.Format("file://{0}/../AssetBundles/{1}.unity3d", Application.dataPath, asset.name);	
		}

		return uri;
	}

	public IEnumerator DownloadAsset(string name) {
		Asset asset = FindAssetByName(name);
		if (asset != null) {
			// An unknown name ends the coroutine at once and fires no event.
			yield return StartCoroutine(DownloadAsset(asset));
		}
	}
	
	public IEnumerator DownloadAsset(Asset asset) {
		// if we are in editor mode, download locally
		if (Application.isEditor && !downloadInEditor) {
			string uri = GetAssetEditorURI(asset);
			WWW www = new WWW(uri);
			if (OnAssetLoadStarted != null) {
				OnAssetLoadStarted(asset, www);
			}

			yield return www;

			// Here the count rises after every finished request, including failed ones.
			++Asset.NumLoadedAssets;
			
			if (Debug.isDebugBuild) {
				Debug.Log("loaded asset locally (name=" + asset.name + "): " + uri);
			}
			
			// An empty read counts as a failure even when WWW reports no error, and its message
			// names the asset and the path.
			if (www.error == null && www.bytes.Length > 0) {
				asset.bundle = www.assetBundle;
				if (OnAssetLoadCompleted != null) {
					OnAssetLoadCompleted(asset);
				}
			} else {
				string msg;
				if (www.bytes.Length == 0) {
					msg = "loaded 0 bytes for asset (name=" + asset.name + "): " + uri;
				} else {
					msg = www.error;
				}

				Debug.LogError(msg);
				
				if (OnAssetLoadError != null) {
					OnAssetLoadError(asset, msg);
				}
			}
		} else if (IsNetworkReachable) {
			string uri = GetAssetWebURL(asset);

			if (Debug.isDebugBuild) {
				Debug.Log("loading asset from web (name=" + asset.name + "): " + uri);
			}
			
			WWW www;
			if (asset.cache) {
				// If a copy with this version is already cached it is used; otherwise the bundle
				// is downloaded and stored in the cache.
				www = WWW.LoadFromCacheOrDownload(uri, asset.version);
			} else {
				www = new WWW(uri);
			}

			if (OnAssetLoadStarted != null) {
				OnAssetLoadStarted(asset, www);
			}

			yield return www;

			++Asset.NumLoadedAssets;

			if (Debug.isDebugBuild) {
				Debug.Log("asset load complete (name=" + asset.name + "): " + uri);
			}

			if (www.error == null) {
				asset.bundle = www.assetBundle;

				// Unloads right after storing the bundle, so OnAssetLoadCompleted handlers see
				// bundle as null.
				if (asset.unloadAfterDownload) {
					asset.Unload(true);
				}

				if (OnAssetLoadCompleted != null) {
					OnAssetLoadCompleted(asset);
				}
			} else {
				Debug.LogError(www.error);

				if (OnAssetLoadError != null) {
					OnAssetLoadError(asset, www.error);
				}
			}
		} else if (OnAssetLoadError != null) {
			// With no network no request is made, and only this error event reports it.
			OnAssetLoadError(asset, "Network is not reachable");
		}
	}

	public IEnumerator LoadAsset(string name) {
		Asset asset = FindAssetByName(name);
		if (asset != null) {
			yield return StartCoroutine(LoadAsset(asset));
		}
	}

	/// <summary>
	/// Unlike DownloadAsset, this returns at once, with no events, when the asset already holds a
	/// bundle, and it never applies unloadAfterDownload.
	/// </summary>
	public IEnumerator LoadAsset(Asset asset) {
		WWW www = null;
		
		// if we are in editor mode, download locally
		if (Application.isEditor && !downloadInEditor && asset.bundle == null) {
			string uri = GetAssetEditorURI(asset);
			www = new WWW(uri);
			if (OnAssetLoadStarted != null) {
				OnAssetLoadStarted(asset, www);
			}
			
			yield return www;

			++Asset.NumLoadedAssets;
			
			if (Debug.isDebugBuild) {
				Debug.Log("loaded asset locally (name=" + asset.name + "): " + uri);
			}
			
			if (www.error == null && www.bytes.Length > 0) {
				asset.bundle = www.assetBundle;
				if (OnAssetLoadCompleted != null) {
					OnAssetLoadCompleted(asset);
				}
			} else {
				string msg;
				if (www.bytes.Length == 0) {
					msg = "loaded 0 bytes for asset (name=" + asset.name + "): " + uri;
				} else {
					msg = www.error;
				}

				Debug.LogError(msg);
				
				if (OnAssetLoadError != null) {
					OnAssetLoadError(asset, msg);
				}
			}
		} else if (asset.bundle == null) {
			string url = GetAssetWebURL(asset);

			// download and store this asset in the cache
			if (asset.cache) {
				// Cached assets skip the reachability check.
				www = WWW.LoadFromCacheOrDownload(url, asset.version);
			} else if (IsNetworkReachable) {
				www = new WWW(url);
			}

			// www is null only for an uncached asset when there is no network, which leads to the
			// error event below.
			if (www != null) {
				if (OnAssetLoadStarted != null) {
					OnAssetLoadStarted(asset, www);
				}
				
				yield return www;
				
				if (www.error != null) {
					Debug.LogError(www.error);

					if (OnAssetLoadError != null) {
						OnAssetLoadError(asset, www.error);
					}
				} else {
					asset.bundle = www.assetBundle;
					// In this branch the count rises only on success.
					++Asset.NumLoadedAssets;
				
					if (OnAssetLoadCompleted != null) {
						OnAssetLoadCompleted(asset);
					}

					if (Debug.isDebugBuild) {
						Debug.Log("asset load complete (name=" + asset.name + "): " + url);
					}
				}
			} else if (OnAssetLoadError != null) {
				OnAssetLoadError(asset, "Network is not reachable");
			}
		}	
	}
}
