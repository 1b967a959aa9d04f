/*
 * Looks up the player object, overwrites its saved progress with "infiltration", then saves it.
 */
using System;

using UnityEngine;

public class ResetPlayerToFirstScene : MonoBehaviour
{
    private void ResetPlayerToFirstSceneNow()
    {
        GameObject p = Player.instanceGO;
        Player player = p.GetComponentInChildren<Player>();
        player.Progress = "infiltration";
        player.Save();
    }
}
