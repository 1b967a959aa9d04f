/*
 * Opens the on-screen keyboard on press and copies its text into the label every frame. It raises
 * OnTextfieldChanged when typing is done or when text is set in code.
 */
using UnityEngine;

public class Textfield : MonoBehaviour 
{
	public delegate void TextfieldHandler( string value );
	public event TextfieldHandler OnTextfieldChanged;
	
	public UILabel labelWithText;
	
	public TouchScreenKeyboard touchScreenKeyboard;
	
	private void OnPress( bool isPressed )
	{
		// A second press is ignored while a keyboard is already open.
		if( isPressed == true && touchScreenKeyboard == null )
		{
			touchScreenKeyboard = TouchScreenKeyboard.Open( labelWithText.text, TouchScreenKeyboardType.Default, false, false, true );
		}
	}
	
	private void Update()
	{
		if( touchScreenKeyboard != null )
		{
			labelWithText.text = touchScreenKeyboard.text;
			
			if( touchScreenKeyboard.done )
			{
				// Clearing the keyboard before raising the event allows a later press to open a
				// new one.
				touchScreenKeyboard = null;
				
				if(OnTextfieldChanged != null)
				{
					OnTextfieldChanged( labelWithText.text );
				}
			}
		}
	}
	
	public void SetLabelText( string text )
	{
		labelWithText.text = text;
		
		if(OnTextfieldChanged != null)
		{
			OnTextfieldChanged( text );
		}
	}
}
