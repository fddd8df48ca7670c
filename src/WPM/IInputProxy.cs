using UnityEngine;


namespace WPM {
    /// <summary>
    /// Input goes through this interface, so input can be supplied from another source or
    /// simulated.
    /// </summary>
    public interface IInputProxy {

        /// <summary>
        /// Buttons are: "Jump", "Fire1", "Fire2", "Fire3", "Horizontal" and "Vertical"
        /// </summary>
        /// <param name="buttonName"></param>
        /// <returns></returns>
        bool GetButtonDown(string buttonName);

        /// <summary>
        /// Buttons are: "Jump", "Fire1", "Fire2", "Fire3", "Horizontal" and "Vertical"
        /// </summary>
        /// <param name="buttonName"></param>
        /// <returns></returns>
        bool GetButtonUp(string buttonName);

        /// <summary>
        /// Buttons are numbered 0 for left, 1 for right and 2 for middle.
        /// </summary>
        bool GetMouseButton(int buttonIndex);
        bool GetMouseButtonDown(int buttonIndex);
        bool GetMouseButtonUp(int buttonIndex);

        /// <summary>
        /// Screen position in pixels; the z component is not used for 2D pointer positions.
        /// </summary>
        Vector3 mousePosition { get; }

        bool touchSupported { get; }

        int touchCount { get; }

        bool GetKey(string name);
        bool GetKey(KeyCode keyCode);

        bool GetKeyDown(KeyCode keyCode);

        /// <summary>
        /// index must be less than touchCount.
        /// </summary>
        Touch GetTouch(int index);

        float GetAxis(string axisName);

        Touch[] touches { get; }

        LocationService location { get; }
    }
}
