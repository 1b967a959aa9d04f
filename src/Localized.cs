/*
 * Writes the localized string for a tag into another component's member named text. The member is
 * found by reflection, so any component with such a field or property works. Awake resolves and
 * checks the target, and Localize fetches the string from LocalizationManager.instance, stores it,
 * and by default then removes this helper.
 */
using System;
using UnityEngine;
using System.Reflection;

public class Localized : MonoBehaviour
{
	public Component component;
	public LocalizedTags.Text tag;
	public enum When { Awake, Start, Manual }
	public When whenToInitialize = When.Start;
	public bool destroyWhenDone = true;
	
	private static BindingFlags BINDINGFLAGS = (BindingFlags.Public | 
												BindingFlags.NonPublic | 
												BindingFlags.Instance | 
												BindingFlags.Static);
	private Type objType;
	private FieldInfo fieldInfo;
	private PropertyInfo propertyInfo;

	void Awake()
	{
		// Without an assigned component it falls back to a GUIText, then to a TextMesh, on the
		// same GameObject.
		if (this.component == null)
			this.component = this.guiText;
		
		if (this.component == null)
			this.component = this.gameObject.GetComponent(typeof(TextMesh)) as TextMesh;

		if (this.component != null)
		{	
			this.objType = component.GetType();
			this.fieldInfo = this.objType.GetField("text", BINDINGFLAGS);
			this.propertyInfo = this.objType.GetProperty("text", BINDINGFLAGS);
			
			if (this.fieldInfo == null && this.propertyInfo == null)
			{
				this.component = null;
				Debug.LogWarning("Localized component references a component that does not have the required field: text");
			}
		}
		
		if (this.component == null)
		{
			Debug.LogWarning("Localized component unable to locate a localizable component");
			if (this.destroyWhenDone)
				Destroy(this);
		}
		else if (this.whenToInitialize == When.Awake)
			Localize();
	}
	void Start()
	{
		if (this.whenToInitialize == When.Start && this.component != null)
			Localize();
	}
	
	public void Localize()
	{
		Set(LocalizationManager.instance.Get(this.tag));
		if (this.destroyWhenDone)
			Destroy(this);
	}
	
	private void Set (object value)
	{
		// A text property is preferred over a field of the same name.
		if (this.propertyInfo != null)
	    	this.propertyInfo.SetValue(this.component, value, null);
		else
			this.fieldInfo.SetValue(this.component, value);
	}
}
