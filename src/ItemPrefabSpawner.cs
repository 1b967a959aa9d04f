/*
 * Only on the master client, picks a prefab by itemType and instantiates it as a Photon scene
 * object, passing initialDelay as instantiation data. In the editor it draws a sphere coloured by
 * item type.
 */
using UnityEngine;

public class ItemPrefabSpawner : MonoBehaviour {
	
	public ItemType itemType;
	public float initialDelay;
	
	public GameObject[] prefabs;
	public GameObject visibleSpawner;
	
	private GameObject prefab;
	
	private object[] data;
	
	private void Awake () {
		if( PhotonNetwork.isMasterClient ) {
			// The prefabs array must be ordered to match the ItemType values.
			prefab = prefabs[ (int) itemType ];
			
			data = new object[1];
			
			// InventoryItemMP.Respawn reads this value back when it is called with an interval of
			// 0.
			data[0] = initialDelay;
			
			SpawnItem();
		}
	}
	
	private void SpawnItem () {
		PhotonNetwork.InstantiateSceneObject( prefab.name, transform.position, transform.rotation, 0, data );
	}
	
	private void OnDrawGizmos() {
        // Gizmos are drawn only in edit mode.
        if (Application.isPlaying)
            return;

        GUIStyle style = new GUIStyle();
        Color color;
		
		switch(itemType) {
		case ItemType.HealthKit:
			color = Color.green;
			break;
		case ItemType.ArmorKit:
			color = Color.blue;
			break;
		case ItemType.StimKit:
			color = Color.yellow;
			break;
		default:
			color = Color.red;
			break;
		}
		
        Gizmos.color = color;
        style.fixedWidth = 100;
        style.alignment = TextAnchor.UpperCenter;
        style.normal.textColor = color;
		
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
