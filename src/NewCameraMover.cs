/*
 * Moves a three-level camera rig from Input System callbacks: camContainer carries position and
 * height, camPitchContainer the look rotation, and mainCamera a dolly distance along local z. The
 * On callbacks only store the latest input in fields, choosing which device counts by what is
 * held. LateUpdate applies the stored values every frame through Look, Lift, Scroll and Move.
 * Speeds are scaled by currentMouseSensitivityGlobal, which MouseSensitivityChange copies from
 * player settings. A double-click places a marker at the clicked point and reverse-geocodes it
 * into the location readouts.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Mapbox.Unity.Utilities;
using TMPro;
using System.Collections;
using System.Linq;

public class NewCameraMover : MonoBehaviour
{	
	[Header("GAMEOBJECTS")]
	public Camera mainCamera;
	public GameObject camContainer;
	public GameObject camPitchContainer;
	public GameController.GameController gameController;
	public DataController.DataController dataController;
	public UIController uIController;
	
	[Header("SETTINGS")]
	public float moveSpeed;
	public float rotateSpeed;
	public float scroolSpeed;
	public float liftSpeed;
	public float mouseScrollScaler;
	public float currentMouseSensitivityGlobal;
	public float lerpSpeed;

	[Header("LIMITS")]
	public float camContainerMinY;
	public float camContainerMaxY;
	public float mainCamZmin;
	public float mainCamZmax;

	[Header("Jump Stuff")]
	public GameObject currentPlaceableObject;
	public TMP_Text locationReadout;
	public string jumpLocationRealName;
	public double jumpLat;
	public double jumpLon;
	Vector2 m_Rotation;
    Vector2 m_Look;
    Vector2 m_Move;
    Vector2 m_Scroll;
	float m_Lift;
	Vector2 lerpDirection;
	Vector2 lerpRotate;
	
	 private Keyboard keyboard;
	 private Mouse mouse;
	 private Gamepad gamepad;
	 private Touchscreen touchScreen;

	void Awake()
	{
		// Device references are taken only in ResetInputs; a device absent at that time keeps the
		// earlier value, and one connected later is picked up only by calling ResetInputs again.
		ResetInputs();
	}

	public void ResetInputs()
    {
		if (Keyboard.current != null)
		{
			this.keyboard = Keyboard.current;
		}
		if (Mouse.current != null)
		{
			this.mouse = Mouse.current;
		}
		if (Gamepad.current != null)
		{
			this.gamepad = Gamepad.current;
		}
		if (Touchscreen.current != null)
		{
			this.touchScreen = Touchscreen.current;
		}
	}

	public void MouseSensitivityChange()
    {
        if (dataController.playerSettings.mouseSensitivityFactor != currentMouseSensitivityGlobal)
        {
            currentMouseSensitivityGlobal = dataController.playerSettings.mouseSensitivityFactor;
        }
    }

	
	public void OnMove(InputAction.CallbackContext context)
    {
		// Sources are tried in order: gamepad left stick past 0.1, left-mouse drag without Ctrl,
		// then WASD; when none is active the move is zeroed. The mouse and keyboard branches
		// expect ResetInputs to have found both devices.
		if (gamepad != null && gamepad.leftStick.IsActuated(0.1f))
		{
			m_Move = context.ReadValue<Vector2>();
		}
		else if (mouse.leftButton.isPressed && !keyboard.ctrlKey.isPressed)
		{
			// The drag delta is negated, so the rig moves opposite to the pointer's motion.
			m_Move = -context.ReadValue<Vector2>();
		}
		else if (keyboard.wKey.isPressed || keyboard.sKey.isPressed || keyboard.aKey.isPressed || keyboard.dKey.isPressed)
		{
			m_Move = context.ReadValue<Vector2>();
		}
		else
		{
			m_Move.x = 0;
			m_Move.y = 0;
		}



		

	}

    public void OnLook(InputAction.CallbackContext context)
    {
		// Look input counts while the right mouse button is held, the gamepad right stick is past
		// 0.1, Ctrl and left mouse are held together, or an arrow key is down; Ctrl with left
		// mouse is the case OnMove leaves to looking.
		if (mouse.rightButton.isPressed)
		{
			m_Look = context.ReadValue<Vector2>();
		}
		else if (gamepad != null && gamepad.rightStick.IsActuated(0.1f))
		{
			m_Look = context.ReadValue<Vector2>();
		}
		else if (keyboard.ctrlKey.isPressed && mouse.leftButton.isPressed)
		{
			m_Look = context.ReadValue<Vector2>();
		}
		else if (keyboard.downArrowKey.isPressed || keyboard.upArrowKey.isPressed || keyboard.leftArrowKey.isPressed || keyboard.rightArrowKey.isPressed)
		{
			m_Look = context.ReadValue<Vector2>();
		}
		else
		{
			m_Look.x = 0;
			m_Look.y = 0;
		}
	}

    public void OnScroll(InputAction.CallbackContext context)
    {

      m_Scroll = context.ReadValue<Vector2>();

    }

	public void OnScrollButton(InputAction.CallbackContext context)
	{
		// A single scroll value is copied into both axes, though Scroll reads only y.
		var scrollValue = context.ReadValue<float>();
		Vector2 vec = new Vector2(scrollValue, scrollValue);

		m_Scroll = vec;

	}

    public void OnLiftUp(InputAction.CallbackContext context)
    {

		// OnLiftUp and OnLiftDown share m_Lift, so whichever callback ran last decides it;
		// releasing the key or trigger sets it back to 0.
		if (gamepad != null && gamepad.rightTrigger.ReadValue() > 0.01f)
		{
			m_Lift = context.ReadValue<float>();
		}
		else if (keyboard.eKey.isPressed)
		{ 
			m_Lift = context.ReadValue<float>();
		}
		else
        {
			m_Lift = 0;
        }
		

	}

    public void OnLiftDown(InputAction.CallbackContext context)
    {

		if (gamepad != null && gamepad.leftTrigger.ReadValue() > 0.01f)
		{
			// Negated so that Lift lowers camContainer.
			m_Lift = -context.ReadValue<float>();
		}
		else if (keyboard.qKey.isPressed)
		{
			m_Lift = -context.ReadValue<float>();
		}
		else
        {
			m_Lift = 0;
        }

        
    }

    public void LateUpdate()
    {
		Look(m_Look);
		 Lift(m_Lift);
		 Scroll(m_Scroll);
		 // Move is a new coroutine each frame; its code before the first yield runs immediately
		 // inside this call.
		 StartCoroutine(Move(m_Move));
    }

	private IEnumerator Move(Vector2 direction)
	{
		// Closes a fraction lerpSpeed * deltaTime of the gap to the input each frame, e.g. 5 *
		// 0.02 closes 10% of it.
		lerpDirection = Vector2.Lerp(lerpDirection, direction, lerpSpeed * Time.deltaTime);
		if (keyboard.shiftKey.isPressed)
		{
			// With Shift held, forward and back input also drives height, and forward (positive y)
			// lowers the rig.
			Lift(-direction.y);
			yield return null;
		}
		if (direction.sqrMagnitude < 0.1)
		{
			yield return null;
		}
			

		var moveSpeedCalc = moveSpeed * currentMouseSensitivityGlobal;
		// The move is turned by this object's yaw, not by camContainer's or the pitch container's.
		var desiredMove = Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(lerpDirection.x, 0, lerpDirection.y);
		camContainer.transform.position += desiredMove * moveSpeedCalc;
	}


	private void Look(Vector2 rotate)
	{
		// Smoothing keeps the view turning after input stops, until lerpRotate decays below the
		// 0.01 squared threshold.
		lerpRotate = Vector2.Lerp(lerpRotate, rotate, lerpSpeed * Time.deltaTime);
		if (rotate.sqrMagnitude < 0.01 && lerpRotate.sqrMagnitude < 0.01)
        {
			return;
        }

		var rotateSpeedCalc = rotateSpeed * currentMouseSensitivityGlobal;
		m_Rotation.y += lerpRotate.x * rotateSpeedCalc;
		// Pitch is held between -30 and 89 degrees, stopping just short of looking straight down;
		// yaw keeps accumulating without a limit.
		m_Rotation.x = Mathf.Clamp(m_Rotation.x - lerpRotate.y * rotateSpeedCalc, -30, 89);
		camPitchContainer.transform.localEulerAngles = m_Rotation;
	}
	
	private void Scroll(Vector2 scroll)
	{
		if (Mathf.Abs(scroll.y) < 0.1)
        {
			return;
        }
		if (mouse.scroll.IsActuated(0.1f))
        {
            // Wheel input is divided by mouseScrollScaler; other scroll sources are used as is.
            scroll.y /= mouseScrollScaler;

		}
		
		var scroolSpeedCalc = scroolSpeed * Time.deltaTime * currentMouseSensitivityGlobal;
		var desiredForward = Quaternion.Euler(0, camContainer.transform.eulerAngles.y, 0) * new Vector3(0, 0, scroll.y);
		mainCamera.transform.Translate(desiredForward * scroolSpeedCalc);
		// A step that reaches or passes mainCamZmin or mainCamZmax is undone, so the camera stays
		// strictly between them; e.g. with a max of -5, a step from -6 to -4 returns to -6.
		if ((mainCamera.transform.localPosition.z >= mainCamZmax) || (mainCamera.transform.localPosition.z <= mainCamZmin))
        {
			mainCamera.transform.Translate(-desiredForward * scroolSpeedCalc);
		}
	}
	
	private void Lift(float lift)
	{
		if (Mathf.Abs(lift) < 0.1)
        {
			return;
        }
		var liftSpeedCalc = lift * liftSpeed * Time.deltaTime * currentMouseSensitivityGlobal;

		// Height is clamped between camContainerMinY and camContainerMaxY; lift under 0.1 in size
		// was already ignored above.
		var clampedHeight = Mathf.Clamp(camContainer.transform.position.y + (liftSpeedCalc), camContainerMinY, camContainerMaxY);
		var padQ = camContainer.transform.rotation;

		Vector3 pad = new Vector3(camContainer.transform.position.x, clampedHeight, camContainer.transform.position.z);
		camContainer.transform.SetPositionAndRotation(pad, padQ);

	}
	
	public void ResetMainCameraPosition()
    {
		gameController.isCameraMoving = true;
		Vector3 padVec = new Vector3(0.0f, 0.0f, 0.0f);
		Quaternion padQ = Quaternion.identity;
		camContainer.transform.SetPositionAndRotation(padVec, padQ);
		Quaternion pitchQ = new Quaternion();
		pitchQ.eulerAngles = new Vector3(20f, 0f, 0f);
		camPitchContainer.transform.SetPositionAndRotation(padVec, pitchQ);
		// m_Rotation is set to the same 20 degree pitch so the next Look continues from it instead
		// of jumping back to the old angle.
		m_Rotation = new Vector2(20f, 0f);
		// The camera sits 12 units up and 37 back from the pitch pivot.
		padVec = new Vector3(0.0f, 12.0f, -37.0f);
		
		mainCamera.transform.localPosition = padVec;
		mainCamera.transform.localRotation = padQ;
	}

	public void JumpToNewPositionFromRay()
    {
		if (currentPlaceableObject == null)
        {
			return;
        }
		// Acts only on a double-click; the hit point places the marker and turns its up axis to
		// the surface normal.
		if (mouse.clickCount.ReadValue() == 2 && Mouse.current != null)
        {
			if (Physics.Raycast(mainCamera.ScreenPointToRay(Mouse.current.position.ReadValue()), out RaycastHit hitInfo))
			{
				currentPlaceableObject.transform.position = hitInfo.point;
				currentPlaceableObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, hitInfo.normal);

				StartCoroutine(JumpPositionReverseGeocode(hitInfo.point));
			}
		}
		else
		{
			return;
		}
		
    }

	public IEnumerator JumpPositionReverseGeocode(Vector3 hitPoint)
    {
		// With an InitialZoom of 0 nothing is geocoded or shown.
		if (gameController.goMap.InitialZoom == 0)
        {

        }
        else
        {
			var locationTouch = hitPoint.GetGeoPosition(gameController.goMap.CenterMercator, gameController.goMap.WorldRelativeScale);
			// poiVector2D takes longitude in x and latitude in y, the reverse of the geo position,
			// whose x and y also fill jumpLat and jumpLon.
			gameController.poiVector2D.x = locationTouch.y;
			gameController.poiVector2D.y = locationTouch.x;
			jumpLat = locationTouch.x;
			jumpLon = locationTouch.y;
			// Waits for the geocode call to finish before the readouts below are written.
			yield return StartCoroutine(gameController.googleCloudGeocodeApi.GetMapBoxReverseGeocode(gameController.poiVector2D, gameController.LocationReadoutText));
			// Each coordinate is cut to at most its first 8 characters for display.
			locationReadout.text = jumpLocationRealName + "\nlat: " + string.Concat(gameController.poiVector2D.y.ToString().Take(8)) + "\nlon: " + string.Concat(gameController.poiVector2D.x.ToString().Take(8));
			gameController.LocationReadoutText.text = jumpLocationRealName;
			uIController.uiSearchLocInputField.text = jumpLocationRealName;
		}

		yield return true;
    }

}
