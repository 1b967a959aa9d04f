/*
 * Turns the finger state of the first Joystick in the scene into signals: mouseDownSignals once
 * per press, and mouseUpSignals while no finger is down. The Joysticks property looks the
 * joysticks up lazily, so OnEnable, which runs before Start, still has them.
 */
using UnityEngine;

public class TriggerOnMouseOrJoystick : MonoBehaviour 
{
	public SignalSender mouseDownSignals;
	public SignalSender mouseUpSignals;

    /// <summary>
    /// Set once the down signal has been sent, so that signal fires only once per press.
    /// </summary>
    private bool isDown;    
    private Joystick[] joysticks;

    private void Start() 
    {
        joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
    }

    private Joystick[] Joysticks
    {
        get
        {
            if(joysticks == null)
            {
                joysticks = FindObjectsOfType( typeof( Joystick ) ) as Joystick[];
            }

            return joysticks;
        }
    }

    private void OnEnable() 
    {              
        Joystick[] joysticks = Joysticks;
        if(joysticks != null && joysticks.Length > 0)
        {
            if (joysticks[0].IsFingerDown())
            {
                mouseDownSignals.SendSignals(this);                
                isDown = true;
            }            
        }
    }

    private void Update() 
    {
        Joystick[] joysticks = Joysticks;
        if(joysticks != null && joysticks.Length > 0)
        {
            if (!isDown && joysticks[0].IsFingerDown())
            {
                mouseDownSignals.SendSignals(this);                                                
                isDown = true;
            }
            else if (!joysticks[0].IsFingerDown()) 
            {
                mouseUpSignals.SendSignals(this);                                               
                isDown = false;
            }            
        }
    }
}
