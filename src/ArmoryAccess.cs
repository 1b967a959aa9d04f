/*
 * Stores the armory door's locked or unlocked state as 1 or 0 under one key, locking on Awake when
 * asked, and unlocking when OnCircuitTurnedOff is invoked.
 */
using UnityEngine;

public class ArmoryAccess : MonoBehaviour
{
    public bool lockOnAwake;

    DataManager dm = null;

    void Awake()
    {
        dm = DataManager.instance;

        if (lockOnAwake)
            Unlock(false);
    }

    void OnCircuitTurnedOff()
    {
        Unlock(true);

        HUDController hud = HUDController.Instance;
        if (hud)
            hud.Splat("ARMORY ACCESS GRANTED", 3, false);
    }

    public void Unlock(bool value)
    {
        if (Debug.isDebugBuild)
            Debug.Log("armory: " + (value ? "UNLOCKED" : "LOCKED"));

        // Falls back to PlayerPrefs under the same key when there is no DataManager.
        if (dm)
            dm.SetInt("door-armory", value ? 1 : 0);
        else
            PlayerPrefs.SetInt("door-armory", value ? 1 : 0);
    }
}
