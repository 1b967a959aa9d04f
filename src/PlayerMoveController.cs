/*
 * Moves the player from the two on-screen joysticks and keeps the main camera on him. The stick further left on
 * screen walks him at walkingSpeed, the other turns him to aim; without aim he faces where he walks. The sticks
 * work as seen through the camera. The camera keeps the offset from the player that it has at the start, looks
 * ahead by cameraPreview units where he walks (cameraPreviewBias 0) or aims (1), and eases there with a lag of
 * about cameraSmoothing seconds. The HUD disables the joysticks behind its screens, which stops him.
 */
using UnityEngine;

[RequireComponent (typeof(CharacterController))]
public class PlayerMoveController : MonoBehaviour
{
	public float walkingSpeed = 5.0f;
	public float cameraSmoothing = 0.1f;
	public float cameraPreview = 2.0f;
	public float cameraPreviewBias = 0.5f;

	public Joystick moveJoystick;
	public Joystick aimJoystick;
	public Transform mainCameraTransform;

	private Transform me;
	private CharacterController character;
	private Vector3 cameraOffset;
	private Vector3 moveDirection;
	private Vector3 aimDirection;

	void Awake()
	{
		me = transform;
		character = GetComponent<CharacterController>();
	}

	void Start()
	{
		if (moveJoystick == null)
		{
			Joystick[] joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
			foreach (Joystick joystick in joysticks)
			{
				if (moveJoystick == null || joystick.guiTexture.pixelInset.x < moveJoystick.guiTexture.pixelInset.x)
				{
					aimJoystick = moveJoystick;
					moveJoystick = joystick;
				}
				else
				{
					aimJoystick = joystick;
				}
			}
		}

		if (mainCameraTransform == null && Camera.main != null)
		{
			mainCameraTransform = Camera.main.transform;
		}
		if (mainCameraTransform != null)
		{
			cameraOffset = mainCameraTransform.position - me.position;
		}
	}

	void Update()
	{
		// Screen up on the ground: forward plus up keeps a heading whether the camera looks ahead or straight down.
		Vector3 screenUp = Vector3.forward;
		Vector3 screenRight = Vector3.right;
		if (mainCameraTransform != null)
		{
			screenUp = mainCameraTransform.forward + mainCameraTransform.up;
			screenUp.y = 0f;
			screenUp.Normalize();
			screenRight = Vector3.Cross(Vector3.up, screenUp);
		}

		moveDirection = StickDirection(moveJoystick, screenUp, screenRight);
		aimDirection = StickDirection(aimJoystick, screenUp, screenRight);

		character.Move(moveDirection * walkingSpeed * Time.deltaTime);

		Vector3 facing = (aimDirection != Vector3.zero) ? aimDirection : moveDirection;
		if (facing != Vector3.zero)
		{
			me.rotation = Quaternion.LookRotation(facing);
		}
	}

	void LateUpdate()
	{
		if (mainCameraTransform == null)
		{
			return;
		}

		Vector3 aimLook = (aimDirection != Vector3.zero) ? aimDirection : moveDirection;
		Vector3 target = me.position + cameraOffset + Vector3.Lerp(moveDirection, aimLook, cameraPreviewBias) * cameraPreview;
		float t = (cameraSmoothing > 0f) ? Time.deltaTime / cameraSmoothing : 1f;
		mainCameraTransform.position = Vector3.Lerp(mainCameraTransform.position, target, t);
	}

	private Vector3 StickDirection(Joystick joystick, Vector3 screenUp, Vector3 screenRight)
	{
		if (joystick == null || !joystick.enabled)
		{
			return Vector3.zero;
		}
		return Vector3.ClampMagnitude(screenUp * joystick.position.y + screenRight * joystick.position.x, 1f);
	}
}
