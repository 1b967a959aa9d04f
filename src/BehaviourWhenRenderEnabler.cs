/*
 * Lets each listed behaviour be switched by whether this object's renderer is visible to a camera,
 * using Unity's OnBecameVisible and OnBecameInvisible callbacks. Start first sets each behaviour's
 * enabled state from its disableOnStart flag. After that, each setting's mode decides whether
 * visibility changes turn the behaviour on, off, or both.
 */
using UnityEngine;

public class BehaviourWhenRenderEnabler : MonoBehaviour
{
    /// <summary>
    /// Default turns the behaviour on when visible and off when invisible. OnAndStayOn only turns
    /// it on. OnThenStayOff turns it on at the first visibility only, but still turns it off when
    /// invisible. TurnOffOnly only turns it off. Disabled matches no case in either callback, so it
    /// is ignored.
    /// </summary>
    public enum Mode
    {
        Default = 0,
        OnAndStayOn = 1,
        OnThenStayOff = 2,
        TurnOffOnly = 3,
        Disabled = 20
    }
	
	[System.Serializable]
	public class Setting
	{		
		public Behaviour behaviour = null;
		public Mode mode = Mode.Default;
		/// <summary>
		/// Set after the first OnBecameVisible in OnThenStayOff mode, so later visibility events
		/// skip turning the behaviour back on.
		/// </summary>
		[HideInInspector]
		public bool gotTurnedOn = false;
        public bool disableOnStart = true;
    }
	
	public Setting[] settings = null;
	
	// Use this for initialization
	void Start ()
	{
        foreach (var setting in settings)
        {
            // Null settings and settings with missing behaviours are skipped here and in both
            // visibility callbacks.
            if (setting != null && setting.behaviour != null && setting.behaviour.gameObject != null)
            {
                setting.behaviour.enabled = !setting.disableOnStart;
            }
        }
	}
	
		void OnBecameVisible()
		{	
			foreach(var setting in settings)
			{
				if (setting != null)
				{
					switch (setting.mode)
					{
						case Mode.OnAndStayOn:
						case Mode.Default:
							if (setting.behaviour != null && setting.behaviour.gameObject != null)
							{
				            	setting.behaviour.enabled = true;            	
							}
							break;
						case Mode.OnThenStayOff:
							if (! setting.gotTurnedOn)
							{
								if (setting.behaviour != null && setting.behaviour.gameObject != null)
								{
									setting.behaviour.enabled = true;
								}
								
								setting.gotTurnedOn = true;
							}
							break;
					}
				}
			}
		}
		
		void OnBecameInvisible()
		{
			foreach(var setting in settings)
			{
				if (setting != null)
				{
					switch (setting.mode)
					{
						case Mode.Default:
						case Mode.OnThenStayOff:
						case Mode.TurnOffOnly:
							if (setting.behaviour != null && setting.behaviour.gameObject != null)
							{
				            	setting.behaviour.enabled = false;            	
							}
							break;							
					}
				}
			}
		}
}
