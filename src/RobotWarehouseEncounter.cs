/*
 * When this object gets OnKilled, it sends OnRoomCleared to the assigned switch object.
 */
using UnityEngine;

public class RobotWarehouseEncounter : MonoBehaviour
{
	public GameObject roomExitSwitchToHQ;
	
	void OnKilled()
	{
		roomExitSwitchToHQ.SendMessage("OnRoomCleared");
	}
}
