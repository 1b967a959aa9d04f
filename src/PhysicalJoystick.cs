/*
 * Input source that answers the same queries as a joystick. The axis stays at zero because nothing
 * here writes it, and every button property returns false. This class never reads its sensitivity
 * fields.
 */
using UnityEngine;

public class PhysicalJoystick : MonoBehaviour {
  public float joystickTurnSensitivity = 3f;
  public float joystickStopSensitivity = 5f;
  Vector2 axis = Vector2.zero;
	
	public Vector2 JoystickAxis {
		get { return axis; }
	}
	
	public bool Start {
		get { return false; }
	}
	public bool StartDown {
		get { return false; }
	}
	public bool Back {
		get { return false; }
	}
	public bool BackDown {
		get { return false; }
	}
	public bool Fire {
		get { return false; }
	}
	public bool FireBackwards {
		get { return false; }
	}
	public bool CycleWeapon {
		get { return false; }
	}
	public bool UseHealthKit {
		get { return false; }
	}
	public bool UseArmorKit {
		get { return false; }
	}
	public bool UseStimKit {
		get { return false; }
	}
}
