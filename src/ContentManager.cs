/*
 * Loads one asset bundle at a time by name through the attached AssetBundleManager. Progress is
 * re-raised as static events. Load starts a coroutine that finds the asset, subscribes to the
 * manager's start and error events only for that load, and raises OnAssetLoadCompleted once the
 * asset reports it is loaded.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AssetBundleManager))]
public class ContentManager : MonoBehaviour
{
	#region Delegates 
    public delegate void ContentManagerHandler(AssetBundleManager.Asset asset);
    public delegate void ContentManagerWWWHandler(AssetBundleManager.Asset asset, WWW www);
    public delegate void ContentManagerFailedHandler(AssetBundleManager.Asset asset, string error);

    /// <summary>
    /// Occurs when asset load started.
    /// </summary>
    public static event ContentManagerWWWHandler OnAssetLoadStarted;

    /// <summary>
    /// Occurs when asset load completed.
    /// </summary>
    public static event ContentManagerHandler OnAssetLoadCompleted;

    /// <summary>
    /// Occurs when asset load failed.
    /// </summary>
    public static event ContentManagerFailedHandler OnAssetLoadFailed;
	#endregion

	AssetBundleManager abm;

	/// <summary>
	/// While this is true, Load rejects new requests instead of queuing them.
	/// </summary>
	bool isLoadingABundle = false;
	
	/// <summary>
	/// Found lazily by the Instance getter the first time it is read.
	/// </summary>
	static ContentManager instance;
	
	// Use this for initialization
	void Awake ()
	{
		abm = GetComponent<AssetBundleManager>();
	}
	
	public static ContentManager Instance
	{
		get
		{
			if (! instance)
			{
				instance = FindObjectOfType(typeof(ContentManager)) as ContentManager;
			}

			return instance;
		}
	}
	
	/// <summary>
	/// Returns false, without loading, if another bundle is still loading.
	/// </summary>
	public bool Load(string name)
	{
		if (! isLoadingABundle)
		{
			StartCoroutine(LoadBundle(name));        
            return true;
		}
        
        return false;
	}
	
	IEnumerator LoadBundle(string name)
	{
		isLoadingABundle = true;
		
		var asset = abm.FindAssetByName(name);
		// An unknown name raises no events and simply clears the busy flag.
		if (asset != null)
		{
			abm.OnAssetLoadStarted += HandleAssetBundleManagerOnAssetLoadStarted;
			abm.OnAssetLoadError += HandleAssetBundleManagerOnAssetLoadError;
			yield return StartCoroutine(abm.LoadAsset(asset));
						
			// The completed event fires only if the asset reports it is loaded; a failure is
			// reported through the error handler instead.
			if (asset.IsLoaded && OnAssetLoadCompleted != null)
			{
				OnAssetLoadCompleted(asset);
			}
			
			abm.OnAssetLoadStarted -= HandleAssetBundleManagerOnAssetLoadStarted;
			abm.OnAssetLoadError -= HandleAssetBundleManagerOnAssetLoadError;
		}
		
		isLoadingABundle = false;
	}

	void HandleAssetBundleManagerOnAssetLoadError (AssetBundleManager.Asset asset, string error)
	{
		if (OnAssetLoadFailed != null)
		{
			OnAssetLoadFailed(asset, error);
		}
	}

	void HandleAssetBundleManagerOnAssetLoadStarted (AssetBundleManager.Asset asset, WWW www)
	{
		if (OnAssetLoadStarted != null)
		{
			OnAssetLoadStarted(asset, www);
		}
	}
}
