/*
 * Forwards every input query straight to Unity's static Input class, so code written against
 * IInputProxy sees the engine's real mouse, keyboard, axis, touch and location state. All members
 * are virtual, so a subclass can replace single queries while inheriting the rest. Nothing is
 * stored here; each call reads Unity's input state when it is made.
 */
using UnityEngine;

namespace WPM {

    public class DefaultInputSystem : IInputProxy {

        public virtual Vector3 mousePosition {
            get {
                return UnityEngine.Input.mousePosition;
            }
        }

        public virtual bool touchSupported {
            get {
                return UnityEngine.Input.touchSupported;
            }
        }

        public virtual int touchCount {
            get {
                return UnityEngine.Input.touchCount;
            }
        }

        public virtual Touch[] touches {
            get {
                return UnityEngine.Input.touches;
            }
        }

        public virtual LocationService location {
            get {
                return UnityEngine.Input.location;
            }
        }

        public virtual float GetAxis(string axisName) {
            return UnityEngine.Input.GetAxis(axisName);
        }

        public virtual bool GetButtonDown(string buttonName) {
            return UnityEngine.Input.GetButtonDown(buttonName);
        }

        public virtual bool GetButtonUp(string buttonName) {
            return UnityEngine.Input.GetButtonUp(buttonName);
        }

        public virtual bool GetKey(string name) {
            return UnityEngine.Input.GetKey(name);
        }

        public virtual bool GetKey(KeyCode keyCode) {
            return UnityEngine.Input.GetKey(keyCode);
        }

        /// <summary>
        /// Unlike GetKey, this is true only in the frame the key went down.
        /// </summary>
        public virtual bool GetKeyDown(KeyCode keyCode) {
            return UnityEngine.Input.GetKeyDown(keyCode);
        }

        /// <summary>
        /// Unity numbers mouse buttons 0 for primary, 1 for secondary and 2 for middle.
        /// </summary>
        public virtual bool GetMouseButton(int buttonIndex) {
            return UnityEngine.Input.GetMouseButton(buttonIndex);
        }

        public virtual bool GetMouseButtonDown(int buttonIndex) {
            return UnityEngine.Input.GetMouseButtonDown(buttonIndex);
        }

        public virtual bool GetMouseButtonUp(int buttonIndex) {
            return UnityEngine.Input.GetMouseButtonUp(buttonIndex);
        }

        /// <summary>
        /// Valid indices run from 0 to touchCount minus one.
        /// </summary>
        public virtual Touch GetTouch(int index) {
            return UnityEngine.Input.GetTouch(index);
        }
    }
}
