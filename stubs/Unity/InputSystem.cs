// Stand-in for UnityEngine.InputSystem (Unity Input System package): fake Keyboard / Mouse devices and actions the host performs.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        /// <summary>
        /// The base control here is never actuated, whereas Unity's IsActuated compares any
        /// control's magnitude with the threshold.
        /// </summary>
        public virtual bool IsActuated(float threshold = 0) { return false; }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        TValue value, previous;

        public TValue ReadValue() { return value; }
        public TValue ReadValueFromPreviousFrame() { return previous; }

        // Stand-in only: the host sets a control's value (the previous one is kept for
        // ReadValueFromPreviousFrame).
        public void SetValue(TValue newValue)
        {
            previous = value;
            value = newValue;
        }
    }

    public class InputDevice : InputControl
    {
        internal static void ResetDevices()
        {
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
        }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; internal set; } = new Keyboard();

        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl eKey { get; } = new KeyControl();
        public KeyControl qKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();
        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl shiftKey { get; } = new KeyControl();
        public KeyControl ctrlKey { get; } = new KeyControl();
        public KeyControl upArrowKey { get; } = new KeyControl();
        public KeyControl downArrowKey { get; } = new KeyControl();
        public KeyControl leftArrowKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();
    }

    public class Pointer : InputDevice
    {
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
    }

    public class Mouse : Pointer
    {
        public static Mouse current { get; internal set; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public Vector2Control scroll { get; } = new Vector2Control();
        public IntegerControl clickCount { get; } = new IntegerControl();
    }

    // No gamepad or touchscreen here: current is null (the scripts check).
    public class Gamepad : InputDevice
    {
        public static Gamepad current { get { return null; } }

        public StickControl leftStick { get; } = new StickControl();
        public StickControl rightStick { get; } = new StickControl();
        public ButtonControl leftTrigger { get; } = new ButtonControl();
        public ButtonControl rightTrigger { get; } = new ButtonControl();
    }

    public class Touchscreen : Pointer
    {
        public static Touchscreen current { get { return null; } }
    }

    [Serializable]
    public class InputAction
    {
        Action<CallbackContext> handlers;
        bool enabled;

        public event Action<CallbackContext> performed { add { handlers += value; } remove { handlers -= value; } }

        public void Enable() { enabled = true; }
        public void Disable() { enabled = false; }

        // Stand-in only: the host performs the action (its binding was actuated); a disabled action does nothing.
        public void Perform(CallbackContext context)
        {
            if (enabled) handlers?.Invoke(context);
        }

        public struct CallbackContext
        {
            readonly object value;

            // Stand-in only: the host builds a context carrying the action's value.
            public CallbackContext(object value) { this.value = value; }

            public TValue ReadValue<TValue>() where TValue : struct
            {
                // A stored value of another type gives default here, whereas Unity's ReadValue
                // throws when the type does not match the control's value type.
                return value is TValue v ? v : default;
            }
        }
    }

    [Serializable]
    public class InputActionMap
    {
        /// <summary>
        /// Both bodies are empty: unlike Unity, enabling or disabling a map here does not enable or
        /// disable any action.
        /// </summary>
        public void Enable() { }
        public void Disable() { }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        public bool isPressed { get { return ReadValue() >= 0.5f; } }

        // Stand-in only: the host presses or releases the button.
        public void SetPressed(bool pressed) { SetValue(pressed ? 1f : 0f); }

        public override bool IsActuated(float threshold = 0) { return ReadValue() > threshold; }
    }

    public class KeyControl : ButtonControl { }

    public class IntegerControl : InputControl<int>
    {
        public override bool IsActuated(float threshold = 0) { return Math.Abs(ReadValue()) > threshold; }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public override bool IsActuated(float threshold = 0) { return Math.Sqrt(ReadValue().sqrMagnitude) > threshold; }
    }

    public class StickControl : Vector2Control { }
}
