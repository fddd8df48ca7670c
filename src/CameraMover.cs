/*
 * Drives a map camera from mouse, gamepad and keyboard-modifier input through three nested
 * transforms: camContainer carries pan, lift and yaw, camPitchContainer carries pitch, and
 * mainCamera's local Z is the zoom distance. OnEnable enables the input actions and caches the
 * devices. LateUpdate then tracks Shift and, on the first frame that myState is true, subscribes
 * the performed callbacks, so no motion is handled before that frame. Each callback reads the
 * current device state directly rather than the action's context value. Mouse amounts are divided
 * by a per-axis magnifier times currentMouseSensitivityGlobal, which MouseSensitivityChange copies
 * from the game controller.
 */
using System.Collections;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraMover : MonoBehaviour
{
    #region Obj Assignments

    [Header("GAMEOBJECTS")] public Camera mainCamera;
    public GameObject camContainer;
    public GameObject camPitchContainer;

    #endregion

    #region Variables & Settings

    /// <summary>
    /// These are divisors for mouse input, so a larger value gives slower movement; a zero here or
    /// in currentMouseSensitivityGlobal makes the step infinite or NaN.
    /// </summary>
    [Header("SETTINGS")] public float transMagnifier;
    public float yawMagnifier;
    public float pitchMagnifier;
    public float scrollSensitivity;
    public float liftMagnigier;
    public float currentMouseSensitivityGlobal;
    /// <summary>
    /// Gamepad values are multipliers instead: stick deflection in [-1, 1] times these gives the
    /// step per callback.
    /// </summary>
    public float gamePadTransMag;
    public float gamePadRotsMag;

    [Header("FLAGS")] public bool MouseMoveOn = false;
    public bool GamePadMoveOn;
    public bool KeyboardMoveOn;
    /// <summary>
    /// Refreshed each LateUpdate while myState is true; CamMoveRot reads it to switch a left drag
    /// from panning to lifting.
    /// </summary>
    public bool ShiftDown = false;
    public bool JumpToPos = false;

    /// <summary>
    /// Pitch limits are compared with eulerAngles.x, which Unity reports in [0, 360). Zoom limits
    /// apply to the camera distance, the negated local Z. Y limits apply to camContainer's world
    /// height.
    /// </summary>
    [Header("Limits & Resets")] public int pitchMinLimit;
    public int pitchMaxLimit;
    public int camZScrollMinLimit;
    public int camZScrollMaxLimit;
    public int camContainerYMinLimit;
    public int camContainerYMaxLimit;

    #endregion

    #region Action Listeners

    [Header("ACTIONS AND INPUTS")] public InputActionMap gameplayActions;
    public InputAction CameraMoveRotAction;
    public InputAction ScrollAction;
    public InputAction CameraMoveRotAxisAction;
    public InputAction KeyboardInputAction;
    public InputAction LookActions;
    public InputAction JumpAction;

    #endregion

    #region Inputs

    private Keyboard keyboard;
    private Mouse mouse;
    private Gamepad gamepad;

    #endregion

    /// <summary>
    /// Last map zoom seen, used by LateUpdate to detect a zoom change.
    /// </summary>
    private float currentMapZoom;
    public bool myState = true;

    [Header("Jump Stuff")] public GameObject currentPlaceableObject;
    public TMP_Text locationReadout;
    public GameController.GameController gameController;

    private int internalClickCount = 0;
    /// <summary>
    /// The performed lambdas are never removed, so they stay attached across OnDisable and
    /// OnEnable; this flag keeps them from being added a second time.
    /// </summary>
    private bool actionHandlersAdded = false;

    void OnEnable()
    {
        gameplayActions.Enable();

        CameraMoveRotAction.Enable();
        CameraMoveRotAxisAction.Enable();
        ScrollAction.Enable();
        KeyboardInputAction.Enable();
        LookActions.Enable();
        JumpAction.Enable();
        // keyboard and mouse are used later without null checks, so both devices must exist when
        // the component is enabled.
        keyboard = Keyboard.current;
        mouse = Mouse.current;
        // The gamepad is optional here; CamMoveRotAxis reads Gamepad.current again on each call.
        if (Gamepad.current != null)
        {
            gamepad = Gamepad.current;
        }

        // Baseline for the zoom-change check in LateUpdate.
        currentMapZoom = gameController.goMap.AbsoluteZoom;
    }

    void OnDisable()
    {
        CameraMoveRotAction.Disable();
        CameraMoveRotAxisAction.Disable();
        ScrollAction.Disable();

        gameplayActions.Disable();
        KeyboardInputAction.Disable();
        LookActions.Disable();
        JumpAction.Disable();
    }

    private void LateUpdate()
    {
        if (myState)
        {
            if (keyboard.shiftKey.isPressed)
            {
                ShiftDown = true;
            }
            else
            {
                ShiftDown = false;
            }

            if (!actionHandlersAdded)
            {
                actionHandlersAdded = true;
                CameraMoveRotAction.performed += ctx => CamMoveRot();
                ScrollAction.performed += ctx => ScrollCamera();
                CameraMoveRotAxisAction.performed += ctx => CamMoveRotAxis();
                JumpAction.performed += ctx => JumpToNewPositionFromRay();
            }
        }

        // Logs once per zoom change, because the stored zoom is updated straight after the log.
        if (currentMapZoom != gameController.goMap.AbsoluteZoom)
        {
            Debug.Log("NEED TO adjust the postion of the camContainer !!");
            currentMapZoom = gameController.goMap.AbsoluteZoom;
        }
    }

    private void CamMoveRotAxis()
    {
        if (Gamepad.current != null)
        {
            gamepad = Gamepad.current;
            // Translate works in local space by default, so the left stick pans relative to the
            // container's current yaw.
            var transformX = gamepad.leftStick.ReadValue().x * gamePadTransMag;
            // The left stick's Y value moves along Z.
            var transformZ = gamepad.leftStick.ReadValue().y * gamePadTransMag;
            camContainer.transform.Translate(transformX, 0, transformZ);

            // Right stick Y pitches and negated right stick X yaws; no pitch limits are applied on
            // this path.
            float rotY = gamepad.rightStick.ReadValue().y * gamePadRotsMag;
            camPitchContainer.transform.Rotate(rotY, 0, 0);

            float rotX = gamepad.rightStick.ReadValue().x * gamePadRotsMag;
            camContainer.transform.Rotate(0, -rotX, 0);
        }
    }

    private void PauseAction()
    {
        Time.timeScale = 0;
    }

    private void ResumeAction()
    {
        Time.timeScale = 1;
    }

    public void ResetMainCameraPosition()
    {
        //causes LateUpdate to stop redrawing
        gameController.isCameraMoving = true;

        // Puts camContainer at the world origin with no rotation and camPitchContainer at the
        // origin with a 20 degree pitch. It then places the camera at local (0, 12, -37), a zoom
        // distance of 37.
        var newContainerVecPos = new Vector3(0, 0, 0);
        var currentContainerPos = camContainer.transform.position;
        var newContainerRot = Quaternion.identity;
        camContainer.transform.SetPositionAndRotation(newContainerVecPos, newContainerRot);

        var newPitchRotation = new Quaternion();
        newPitchRotation.eulerAngles = new Vector3(20, 0, 0);
        camPitchContainer.transform.SetPositionAndRotation(newContainerVecPos, newPitchRotation);

        var newMapCameraVecPos = new Vector3(0, 12, -37);
        mainCamera.transform.localPosition = newMapCameraVecPos;
        mainCamera.transform.localRotation = newContainerRot;
    }

    private void CamMoveRot()
    {
        #region LeftClickMove

        // A plain left drag with Ctrl up pans or lifts; Ctrl plus left drag is handled below as a
        // rotate, the same as a right drag.
        if (mouse.leftButton.isPressed && !keyboard.ctrlKey.isPressed)
        {
            if (ShiftDown) //----------------------- Shift-Left-click-drag UP-DOWN ----------------------
            {
                // Sums the previous and current frame's vertical delta, clamps the sum to [-1, 1],
                // then divides. For example, deltas 3 and 4 clamp to 1, and with liftMagnigier 10
                // and sensitivity 1 the lift is 0.1.
                float cappedY = Mathf.Clamp(
                    mouse.delta.ReadValueFromPreviousFrame().y + mouse.delta.ReadValue().y,
                    -1f, 1f) / (liftMagnigier * currentMouseSensitivityGlobal);
                camContainer.transform.Translate(0, cappedY, 0);
                // A step that reaches either height limit is undone, so the container stops just
                // short of the limit instead of being clamped to it.
                if (camContainer.transform.position.y >= camContainerYMaxLimit)
                    camContainer.transform.Translate(0, -cappedY, 0);
                if (camContainer.transform.position.y <= camContainerYMinLimit)
                    camContainer.transform.Translate(0, -cappedY, 0);
            }
            else //------------------------- left-click-drag UP-DOWN  -----------------------
            {
                // The pan is the mouse delta, negated so the map follows the drag.
                float xDelta = -mouse.delta.ReadValue().x /
                               (transMagnifier * currentMouseSensitivityGlobal);
                // For example, an x delta of 20 with transMagnifier 10 and sensitivity 1 gives -2
                // on local X. Mouse Y maps to local Z, so a vertical drag moves the camera forward
                // and back.
                float yDelta = -mouse.delta.ReadValue().y /
                               (transMagnifier * currentMouseSensitivityGlobal);
                camContainer.transform.Translate(xDelta, 0, yDelta);
            }
        }

        #endregion

        #region Right Click

        if (mouse.rightButton.isPressed || (keyboard.ctrlKey.isPressed && mouse.leftButton.isPressed)
        ) //-------------------- Right-click(or ctrl-click) -------------------------
        {
            float yDelta = -mouse.delta.ReadValue().y /
                           (pitchMagnifier * currentMouseSensitivityGlobal);
            camPitchContainer.transform.Rotate(yDelta, 0, 0);
            //dial back overshoot from lerp
            if (camPitchContainer.transform.rotation.eulerAngles.x >= pitchMaxLimit)
            {
                // Lerp(0.1, excess, 0.5) is half the excess plus 0.05, so a pitch 5 degrees past
                // the maximum rotates back by 2.55 and settles toward the limit rather than
                // snapping to it.
                float overShoot =
                    Mathf.Lerp(.1f, camPitchContainer.transform.rotation.eulerAngles.x - pitchMaxLimit,
                        .5f);
                Vector3 overShootEase = new Vector3(-overShoot, 0, 0);
                camPitchContainer.transform.Rotate(overShootEase);
            }

            if (camPitchContainer.transform.rotation.eulerAngles.x <= pitchMinLimit)
            {
                // Mirrors the maximum check, rotating up by half the shortfall plus 0.05.
                float overShoot =
                    Mathf.Lerp(.1f, pitchMinLimit - camPitchContainer.transform.rotation.eulerAngles.x,
                        .5f);
                Vector3 overShootEase = new Vector3(overShoot, 0, 0);
                camPitchContainer.transform.Rotate(overShootEase);
            }

            float xDelta = -mouse.delta.ReadValue().x /
                           (yawMagnifier * currentMouseSensitivityGlobal);
            // The delta is negated twice, so a rightward mouse move gives a positive Y rotation.
            camContainer.transform.Rotate(0, -xDelta, 0);
        }

        #endregion
    }

    private void ScrollCamera()
    {
        // ---------------------- Scroll Wheel -------------------
        float zDelta = (mouse.scroll.ReadValueFromPreviousFrame().y -
                        mouse.scroll.ReadValue().y) /
                       (scrollSensitivity * currentMouseSensitivityGlobal);
        zDelta = -zDelta;
        //limits
        if ((-mainCamera.transform.localPosition.z - zDelta) < camZScrollMaxLimit &&
            (-mainCamera.transform.localPosition.z - zDelta) > camZScrollMinLimit)
        {
            mainCamera.transform.Translate(0, 0, zDelta);
        }

        // A distance already outside the range is nudged back one unit per scroll event.
        if (-mainCamera.transform.localPosition.z > camZScrollMaxLimit)
        {
            mainCamera.transform.Translate(0, 0, 1);
        }

        if (-mainCamera.transform.localPosition.z < camZScrollMinLimit)
        {
            mainCamera.transform.Translate(0, 0, -1);
        }
    }

    public void JumpToNewPositionFromRay()
    {
        RaycastHit hit;
        // Acts only when the mouse reports a click count of exactly 2, so single and triple clicks
        // do nothing.
        if (mouse.clickCount.ReadValue() == 2)
        {
            Ray ray = mainCamera.ScreenPointToRay(Mouse.current.position.ReadValue());

            // Moves currentPlaceableObject to the nearest hit under the cursor and turns its up
            // axis to the surface normal; a miss leaves it where it was.
            if (Physics.Raycast(ray, out hit))
            {
                currentPlaceableObject.transform.position = hit.point;
                currentPlaceableObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
            }
        }
    }

    IEnumerator JumpPositionReverseGeocode(Vector3 hitPoint)
    {
        // Converts a world point to geographic coordinates, stores them on the controller and
        // writes latitude and longitude to the readout. All of this is skipped while the map's
        // initial zoom is 0.
        if (gameController.goMap.InitialZoom != 0)
        {
            Vector2d geoPosition = gameController.GeoFromGlobePositionGC(hitPoint);
            gameController.poiVector2D = geoPosition;
            string readoutPlaceholder = "";
            locationReadout.text =
                readoutPlaceholder + "\n" + "Lat: " + geoPosition.x + "\n" + "Lon: " + geoPosition.y;
        }

        yield return true;
    }

    /// <summary>
    /// Mouse handlers read the divisor on every event, so a new sensitivity applies from the next
    /// drag or scroll.
    /// </summary>
    public void MouseSensitivityChange()
    {
        if (gameController.mouseSensitivityGlobal != currentMouseSensitivityGlobal)
        {
            currentMouseSensitivityGlobal = gameController.mouseSensitivityGlobal;
        }
    }
}
