// Stand-in for the XboxCtrlrInput plug-in: no controller is read. It reads the words that the
// host gives the UnityEngine stand-in for a frame: `N:Name` for controller N (1-4) holding a
// button (`1:A`, `2:Start`) or a D-pad direction (`1:DPadLeft`), and `N:LeftStickX=-1` for a stick.
using UnityEngine;

namespace XboxCtrlrInput
{
    public enum XboxButton { A, B, Start }

    public enum XboxDPad { Up, Down, Left, Right }

    public enum XboxAxis { LeftStickX, LeftStickY }

    public static class XCI
    {
        /// True on the frame that the button's word first appears.
        public static bool GetButtonDown(XboxButton button, int controller) =>
            Input.Held(controller + ":" + button) && !Input.HeldBefore(controller + ":" + button);

        /// True while the direction's word is held.
        public static bool GetDPad(XboxDPad direction, int controller) => Input.Held(controller + ":DPad" + direction);

        public static float GetAxis(XboxAxis axis, int controller) => Input.Value(controller + ":" + axis);
    }
}
