/*
 * Loads localized strings, keyed by integer tag, from a binary TextAsset under Resources named by
 * the language code, plus an optional fallback language. Initialize picks the language, fills the
 * main table and then the fallback table. Get looks a tag up in the main table, then in the
 * fallback, and otherwise returns brokenText. whenToInitialize sets when Initialize runs, and the
 * instance accessor adds the component to the main camera when the scene has none.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class LocalizationManager : MonoBehaviour
{
	public enum When { Awake, Start, Instance, Manual }
	public When whenToInitialize = When.Awake; 
	public bool doNotDestroyOnLoad = true;
	public string defaultLanguage = "en";
	public string fallbackLanguage = "en";
	public string brokenText = "????";
	public string forceLanguage = String.Empty;
	private string language;
	
	private Dictionary<int, string> tags = new Dictionary<int, string>();
	/// <summary>
	/// Stays null unless fallbackLanguage is non-empty, and Get skips the fallback lookup while it
	/// is null.
	/// </summary>
	private Dictionary<int, string> fallback = null;
	private bool initialized = false;
	
	private static LocalizationManager mInstance = null;
	public static LocalizationManager instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(LocalizationManager)) as LocalizationManager;
				
				if (mInstance == null && Camera.main != null)
				{
					if (Application.isEditor)
						Debug.Log ("creating LocalizationManager on main camera");
					// On an active object the added component runs Awake during AddComponent, so
					// with the default Awake timing it initializes here; it is not kept across
					// scene loads.
					mInstance = Camera.main.gameObject.AddComponent(typeof(LocalizationManager)) as LocalizationManager;
					mInstance.doNotDestroyOnLoad = false;
				}
				
				if (mInstance == null)
					Debug.Log("Could not locate a LocalizationManager object. You have to have exactly one LocalizationManager in the scene.");

				if (mInstance != null && mInstance.whenToInitialize == When.Instance)
					mInstance.Initialize();
			}
			return mInstance;
		}
	}
	
	public string Get (LocalizedTags.Text tag)
	{
		int key = (int)tag;
		string result = null;
		
		if (this.tags.ContainsKey(key))
			result = this.tags[key];
		
		if (result == null && this.fallback != null && this.fallback.ContainsKey(key))
			result = this.fallback[key];
		
		if (result == null)
			result = this.brokenText;
		
		return result;
	}
	
	public string Get (int tag)
	{
		string result = null;
		
		if (this.tags.ContainsKey(tag))
			result = this.tags[tag];
		
		if (result == null && this.fallback != null && this.fallback.ContainsKey(tag))
			result = this.fallback[tag];
		
		if (result == null)
			result = this.brokenText;
		
		return result;
	}

	void Awake()
	{
		if (whenToInitialize == When.Awake)
			Initialize();
	}
	
	void Start()
	{
		if (this.doNotDestroyOnLoad)
			DontDestroyOnLoad(this.gameObject);
		
		if (whenToInitialize == When.Start)
			Initialize();
	}
		
	public void Initialize()
	{
		// The initialized flag makes repeat calls do nothing.
		if (!this.initialized)
		{
            // The first non-empty choice wins: forceLanguage, then the plugin's preferred code,
            // then the saved PlayerPrefs language, then defaultLanguage, then en.
            this.language = forceLanguage.Length == 0 ? LocalizationPlugin.PreferredLanguage() : forceLanguage;

            if (this.language.Length == 0)
                this.language = PlayerPrefs.GetString("language");

			if (this.language.Length == 0)
				this.language = defaultLanguage;
			
			if (this.language.Length == 0)
				this.language = "en";
				
			SetLanguage(this.language);
			
			if (fallbackLanguage.Length > 0)
			{
				this.fallback = new Dictionary<int, string>();
				SetFallbackLanguage(this.fallbackLanguage);
			}
				
			this.initialized = true;
		}
	}
	
	public bool SetLanguage (string lang)
	{
		if (this.ImportTagData(lang, this.tags))
		{
			this.language = lang;
	        Debug.Log("language set to: " + lang);
			return true;
		}
	
		return false;
	}
    
    public string Language
    {
        get { return this.language; }
    }
	
	public bool SetFallbackLanguage (string lang)
	{
		if (this.ImportTagData(lang, this.fallback))
		{
			Debug.Log("fallback language set to: " + lang);
			return true;
		}
	
		return false;
	}
	
	/// <summary>
	/// Expected layout is an Int32 entry count, then for each entry an Int32 tag, an Int32
	/// character count and that many characters, decoded with BinaryReader's default UTF-8.
	/// </summary>
	private bool ImportTagData (string lang, Dictionary<int, string> dictionary)
	{
		BinaryReader reader = null;
		
		try
		{
			if (lang == null || lang.Length == 0)
				return false;
			
			TextAsset ta = (TextAsset)Resources.Load(lang, typeof(TextAsset));
			if (ta != null && ta.bytes.Length > 0)
			{
				// Cleared only once the asset is found, so a missing file leaves the previous
				// table in place.
				dictionary.Clear();
				reader = new BinaryReader(new MemoryStream(ta.bytes));
				int count = reader.ReadInt32();
				
				for (int i = 0; i < count; ++i)
				{
					int tag = reader.ReadInt32();
					int length = reader.ReadInt32();
					char[] text = new char[length];
					for (int j = 0; j < length; ++j)
						text[j] = reader.ReadChar();
					// A repeated tag makes Add throw; the catch below logs it and returns false,
					// leaving the table partly filled.
					dictionary.Add(tag, new string(text));
				}
			}
			else
			{
				Debug.LogError("Cannot locate localization file: " + lang);
				return false;
			}
		}
		catch(Exception e)
		{
		    Debug.LogError("Loading of localization tags failed! " + e.Message);
			return false;
		}
		finally
		{
			if (reader != null)
				reader.Close();
		}
		return true;
	}
		
	private long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
	{
		long value = 0;
		
		for(int x = 0; x < bytesToConvert; x++)
			value = (value << 8) | buffer[startIndex + x];
		
		return value;
	}
}
