/*
 * Holds a string in a public field named text, which Localized can target.
 */
using UnityEngine;


public class LocalizedBehaviour : MonoBehaviour
{
	public string text = null;
	
	public string Text
	{
		get { return text; }
	    set { text = value; }
	}
}
