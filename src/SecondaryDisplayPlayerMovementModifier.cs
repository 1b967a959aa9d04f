/*
 * Swaps the player's camera follow settings (smoothing, preview, preview bias) to this component's
 * values when a second display connects, or at Start if one already has, and back to the values
 * captured in Awake when it disconnects. Because the original values are read only once in Awake,
 * later changes to PlayerMoveController's settings are overwritten on disconnect. The handlers are
 * removed in OnDestroy so the static events don't call a destroyed object.
 */
using UnityEngine;

[RequireComponent( typeof( PlayerMoveController ) )]
public class SecondaryDisplayPlayerMovementModifier : MonoBehaviour
{
	public float cameraSmoothing;
	public float cameraPreview;
	public float cameraPreviewBias;
	PlayerMoveController moveController;
	float originalCameraSmoothing;
	float originalCameraPreview;
	float originalCameraPreviewBias;

	void Awake()
	{
		moveController = GetComponent<PlayerMoveController>();
		originalCameraSmoothing = moveController.cameraSmoothing;
		originalCameraPreview = moveController.cameraPreview;
		originalCameraPreviewBias = moveController.cameraPreviewBias;

		SecondaryDisplayManager.OnSecondaryDisplayConnected += HandleSecondaryDisplayManagerOnSecondaryDisplayConnected;
		SecondaryDisplayManager.OnSecondaryDisplayDisconnected += HandleSecondaryDisplayManagerOnSecondaryDisplayDisconnected;
	}

	void Start()
	{
		if( SecondaryDisplayManager.Instance != null && SecondaryDisplayManager.Instance.SecondaryDisplay != null )
		{
			HandleSecondaryDisplayManagerOnSecondaryDisplayConnected( SecondaryDisplayManager.Instance.SecondaryDisplay );
		}
	}

	void OnDestroy()
	{
		SecondaryDisplayManager.OnSecondaryDisplayConnected -= HandleSecondaryDisplayManagerOnSecondaryDisplayConnected;
		SecondaryDisplayManager.OnSecondaryDisplayDisconnected -= HandleSecondaryDisplayManagerOnSecondaryDisplayDisconnected;
	}

	void HandleSecondaryDisplayManagerOnSecondaryDisplayConnected( Display display )
	{
		moveController.cameraSmoothing = cameraSmoothing;
		moveController.cameraPreview = cameraPreview;
		moveController.cameraPreviewBias = cameraPreviewBias;
	}

	void HandleSecondaryDisplayManagerOnSecondaryDisplayDisconnected( Display display )
	{
		moveController.cameraSmoothing = originalCameraSmoothing;
		moveController.cameraPreview = originalCameraPreview;
		moveController.cameraPreviewBias = originalCameraPreviewBias;
	}
}
