using UnityEngine;

public class AutoSave : MonoBehaviour
{
	void AutoSaveNow ()
	{
		var sm = GameSaveManager.Instance;
		if (sm)
		{
			// update player's progress
			var mc = MissionController.Instance;
			var currentSceneName = Application.loadedLevelName;
			
			if (mc != null && mc.currentMisson.Length > 0)
			{
				currentSceneName = mc.currentMisson;
			}
			
			// NOTE: "playhaven" is TEMPORARY scene name
			// we always go from sections back to currently saved progress
			if (currentSceneName != "playhaven")
			{
				var p = Player.instanceGO;
				
				var player = p.GetComponentInChildren<Player>();
				if (player)
				{
					var ls = GetComponent<TriggerToLoadScene>();
					if (ls)
					{
						player.Progress = ls.sceneToLoad;
					}
					else
					{
						player.Progress = currentSceneName;
					}
					
					if (Debug.isDebugBuild)
					{
						Debug.Log("player's scene progress updated: " + player.Progress);
					}
				}
			}
			
			Debug.Log("auto-save start...");
			GameSaveManager.OnSaved += HandleGameSaveManagerOnSaved;
			GameSaveManager.OnGameSaveManagerProgress += HandleGameSaveManagerOnGameSaveManagerProgress;
			sm.Save(true);
		}
	}

	// TriggerToLoadScene sends this before it loads the next scene, which AutoSaveNow records as the progress
	void UpdatePlayerProgress (string sceneToLoad)
	{
		AutoSaveNow();
	}

	void HandleGameSaveManagerOnGameSaveManagerProgress (float progress)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log(string.Format("... {0}", progress));
		}
	}

	void HandleGameSaveManagerOnSaved ()
	{
		GameSaveManager.OnSaved -= HandleGameSaveManagerOnSaved;
		GameSaveManager.OnGameSaveManagerProgress -= HandleGameSaveManagerOnGameSaveManagerProgress;
		if (Debug.isDebugBuild)
		{
			Debug.Log("auto-save complete.");
		}
	}
}
