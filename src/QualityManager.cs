/*
 * Restores, applies and stores two player choices: a graphic setting that is a QualitySettings
 * level index, and an effect setting that other code learns of through a static event. Awake reads
 * both from PlayerPrefs, where AUTO (-1) means use the automatic value. The Next properties cycle
 * through the enum values for a settings toggle, and the Apply methods store the choice with
 * PlayerPrefs.Save before acting on it.
 */
using UnityEngine;

/**
 * Manages both graphic and effect setting choices
 */
public class QualityManager : MonoBehaviour 
{
	public static string KEY_GRAPHIC_SETTING = "settings-graphics";
	public static string KEY_EFFECT_SETTING = "settings-effects";
	
	/// <summary>
	/// Stored value meaning use the automatic setting; cast to either enum, it matches no named
	/// member.
	/// </summary>
	public const int AUTO = -1;
	
	/// <summary>
	/// Values are cast directly to and from QualitySettings level indices, so Fastest is level 0
	/// and Fantastic is level 5.
	/// </summary>
	public enum GraphicSetting { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public enum EffectSetting { Low, Medium, High }

	#region singleton start-up
	private static QualityManager instance;
	public static QualityManager Instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof(QualityManager)) as QualityManager;
				if (!instance)
					Debug.LogWarning("unable to locate quality manager in the scene");
			}
			return instance;
		}
	}
	
	void Awake()
	{
		int graphicSetting = PlayerPrefs.GetInt(KEY_GRAPHIC_SETTING, AUTO);
		
		if (graphicSetting == AUTO)
			this.ApplyGraphicSetting(this.AutoGraphicSetting, false);
		else
			this.ApplyGraphicSetting((GraphicSetting)graphicSetting, false);

		int effectSetting = PlayerPrefs.GetInt(KEY_EFFECT_SETTING, AUTO);
		if(effectSetting == AUTO)
			this.currentEffectSetting = AutoEffectSetting;
		else
			this.currentEffectSetting = (EffectSetting)effectSetting;
	}
	#endregion
	
	#region graphic setting
	[System.Serializable]
	public class GraphicSettings
	{
		public GraphicSetting editor = GraphicSetting.Fantastic;
		
		public GraphicSetting iPhone3GS = GraphicSetting.Fast;
		public GraphicSetting iPhone4 = GraphicSetting.Simple;
		public GraphicSetting iPhone4S = GraphicSetting.Fantastic;
		public GraphicSetting iPhone5 = GraphicSetting.Fantastic;
		
		public GraphicSetting iPod3 = GraphicSetting.Fast;
		public GraphicSetting iPod4 = GraphicSetting.Simple;
		public GraphicSetting iPod5 = GraphicSetting.Beautiful;
		
		public GraphicSetting iPad1 = GraphicSetting.Simple;
		public GraphicSetting iPad2 = GraphicSetting.Beautiful;
		public GraphicSetting iPad3 = GraphicSetting.Fantastic;
		public GraphicSetting iPad4 = GraphicSetting.Fantastic;
		public GraphicSetting iPadMini1 = GraphicSetting.Beautiful;
		
		public GraphicSetting iUnknown = GraphicSetting.Beautiful;
	}
	public GraphicSettings graphicSettings;
	
	public GraphicSetting AutoGraphicSetting
	{
		get
		{
			// Returns the level currently active, so choosing AUTO keeps whatever level Unity is
			// already using.
			return (GraphicSetting)QualitySettings.GetQualityLevel();
		}
	}

	public GraphicSetting CurrentGraphicSetting
	{
		get
		{
			return (GraphicSetting)QualitySettings.GetQualityLevel();
		}
	}
	
	public GraphicSetting NextGraphicSetting
	{
		get
		{	
			int setting = (int)CurrentGraphicSetting;
			
			setting++;
			// Wraps after Fantastic: 5 + 1 = 6 becomes 0, which is Fastest.
			if (setting >= 6)
				setting = 0;
			
			return (GraphicSetting)setting;
		}
	}
	
	public void ApplyGraphicSetting(GraphicSetting newSetting, bool applyExpensiveChanges)
	{
		// The raw argument, AUTO included, is stored before AUTO is resolved to the current level.
		PlayerPrefs.SetInt(KEY_GRAPHIC_SETTING, (int)newSetting);
		PlayerPrefs.Save();
		
		if (newSetting == (GraphicSetting)AUTO)
			newSetting = this.AutoGraphicSetting;
		
		QualitySettings.SetQualityLevel((int)newSetting, applyExpensiveChanges);
		
		switch (newSetting)
		{
		case GraphicSetting.Fastest:
		case GraphicSetting.Fast:
		case GraphicSetting.Simple:
		case GraphicSetting.Good:
			// Fastest through Good cap shader LOD at 200, while Beautiful and Fantastic lift the
			// cap with int.MaxValue.
			Shader.globalMaximumLOD = 200;
			break;
		default:
			Shader.globalMaximumLOD = int.MaxValue;
			break;
		}
	}
	#endregion
	
	#region effect setting
	[System.Serializable]
	public class EffectSettings
	{
		public EffectSetting editor = EffectSetting.High;
		
		public EffectSetting iPhone3GS = EffectSetting.Low;
		public EffectSetting iPhone4 = EffectSetting.Medium;
		public EffectSetting iPhone4S = EffectSetting.High;
		public EffectSetting iPhone5 = EffectSetting.High;
		
		public EffectSetting iPod3 = EffectSetting.Low;
		public EffectSetting iPod4 = EffectSetting.Medium;
		public EffectSetting iPod5 = EffectSetting.High;
		
		public EffectSetting iPad1 = EffectSetting.Low;
		public EffectSetting iPad2 = EffectSetting.High;
		public EffectSetting iPad3 = EffectSetting.High;
		public EffectSetting iPad4 = EffectSetting.High;
		public EffectSetting iPadMini1 = EffectSetting.High;
		
		public EffectSetting iUnknown = EffectSetting.High;
		
		/// <summary>
		/// Used as the AUTO value by AutoEffectSetting.
		/// </summary>
		public EffectSetting defaultSetting;
	}
	public EffectSettings effectSettings;
	
	private EffectSetting currentEffectSetting;
	
	public EffectSetting AutoEffectSetting
	{
		get
		{
			return effectSettings.defaultSetting;
		}
	}
	
	public delegate void QualityManagerEffectHandler(EffectSetting effectSetting);
	public static event QualityManagerEffectHandler OnEffectSettingChanged;

	public EffectSetting CurrentEffectSetting
	{
		get
		{
			return this.currentEffectSetting;
		}
	}
	
	public EffectSetting NextEffectSetting
	{
		get
		{	
			int setting = (int)this.CurrentEffectSetting;
	
			setting++;
			
			// Wraps after High: 2 + 1 = 3 becomes 0, which is Low.
			if (setting >= 3)
				setting = 0;
	
			return (EffectSetting)setting;
		}
	}

	public void ApplyEffectSetting(EffectSetting newSetting, bool applyExpensiveChanges)
	{
		PlayerPrefs.SetInt(KEY_EFFECT_SETTING, (int)newSetting);
		PlayerPrefs.Save();
		// AUTO resolves to the default effect setting for both the stored current value and the
		// event argument, while PlayerPrefs keeps AUTO.
		this.currentEffectSetting = newSetting == (EffectSetting)AUTO ? this.AutoEffectSetting : newSetting;
		
		// Listeners are notified only when at least one is subscribed.
		if (QualityManager.OnEffectSettingChanged != null)
		{
			if (newSetting == (EffectSetting)AUTO)
				newSetting = this.AutoEffectSetting;
	
			QualityManager.OnEffectSettingChanged(newSetting);
		}
	}
	#endregion
}
