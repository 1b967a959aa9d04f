using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using VirtualGoodsFramework;

public class VirtualGoodBundle : VirtualGood
{
	public enum FetchType { Manual, Awake, Start };
	public string assetBundleURL = string.Empty;
	public FetchType whenToFetch = FetchType.Manual;
	
	private bool fetched = false;
	/// <summary>
	/// Non-null only while a download is in progress.
	/// </summary>
	private WWW download = null;
	
	private AssetBundle assetBundle = null;
	
	protected override void Awake() 
	{
		base.Awake();
		if(whenToFetch == FetchType.Awake)
		{
			Fetch();
		}
	}
	
	protected override void Start() 
	{
		base.Start();
		if(whenToFetch == FetchType.Start)
		{
			Fetch();
		}
	}
	
	// kicks off fetch of this asset bundle
	public void Fetch ()
	{
		// Started by method name; if the bundle is already fetched, the coroutine only yields one
		// frame.
		StartCoroutine("_Fetch");
	}
	
	// coroutine which manages loading of asset bundle
	IEnumerator _Fetch ()
	{
		if(!fetched) {
			if(assetBundleURL.IndexOf("file://") == 0 || assetBundleURL.IndexOf("http://") == 0 || assetBundleURL.IndexOf("https://") == 0) {
				download = new WWW(assetBundleURL);
			} else {
			switch (Application.platform) {
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
				default:
					download = new WWW(assetBundleURL);
					break;
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					download = new WWW("file://" + Application.dataPath + "/Bundles/" + assetBundleURL);
					break;
				}
			}
			
			// Suspends the coroutine until the WWW request finishes.
			yield return download;
	
			assetBundle = download.assetBundle;
			
			// On failure fetched stays false, so a later Fetch tries the download again.
			if(assetBundle == null) {
				Debug.LogError("could not load virtual good asset bundle");
			} else {
				fetched = true;	
			}
			
			// Clearing download makes FetchProgress fall back to reporting 1 or 0 from fetched.
			download.Dispose();
			download = null;
		} else {
			yield return null;
		}
	}
	
	public float FetchProgress
	{
		get
		{
			if(download != null)
				return download.progress;
			else
				return fetched ? 1 : 0;
		}
	}
	
	public bool IsLoaded
	{
		get { return fetched; }
	}
	
	public AssetBundle AssetBundle
	{
		get { return assetBundle; }
	}
	
	// unloads the bundle and allows more memory to be deallocated
	public void Unload()
	{
		if(assetBundle != null) {
			// Passing true also destroys objects already loaded from the bundle, so references
			// handed out by GetResourceByName stop being usable.
			assetBundle.Unload(true);
			assetBundle = null;
		}
		
		fetched = false;
	}
	
	public override bool ResourceExists(string name)
	{
		// Reports every name as present, whether or not the bundle is loaded or contains it.
		return true;
	}
	
	// retrieves resource specified by name
	public override object GetResourceByName(string name)
	{
		if(assetBundle != null)
		{
			return assetBundle.Load(name);
		}
		
		Debug.LogWarning("unable to find bundle resource by name: " + name);
		return null;
	}
}
