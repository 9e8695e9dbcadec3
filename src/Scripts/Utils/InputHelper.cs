/*
 * Merges Xbox pad input, read through XCI for pads 1 and 2 or one given pad, with Unity's keyboard
 * axes and buttons. The result is yes/no queries for four directions, submit and cancel. Every
 * query passes its raw result through CheckPressState. When ThrottleInput is on, that method
 * accepts a press only after a shared cooldown has run out and then restarts it, so a held stick
 * or key repeats every ThrottleTime seconds. The cooldown is one static timer for all queries, so
 * a press accepted by one query blocks the others until it expires.
 */
using UnityEngine;
using XboxCtrlrInput;

public static class InputHelper
{
    /// <summary>
    /// Static, so it stays on across scene loads once a controller sets it.
    /// </summary>
    public static bool ThrottleInput = false;
    public static float ThrottleTime = 0.2f;

    /// <summary>
    /// Seconds left before another press can be accepted.
    /// </summary>
    private static float directionalTimer = 0f;
    /// <summary>
    /// Lets the timer tick only once per frame, even when several queries run in the same frame.
    /// </summary>
    private static int lastFrameCount = 0;


    private static bool CheckPressState(bool pressed)
    {
        if (ThrottleInput)
        {
            // Example: MainMenuManager may call the up, down and submit queries in one frame; only
            // the first subtracts deltaTime, so the cooldown follows real time.
            if (lastFrameCount != Time.frameCount)
            {
                directionalTimer -= Time.deltaTime;
                lastFrameCount = Time.frameCount;
            }


            // While the cooldown runs, even a real press reports false and does not restart it;
            // with ThrottleTime 0.2 and a stick held, true comes back about every 0.2 s.
            if (directionalTimer > 0f) return false;
            if (pressed)
                directionalTimer = ThrottleTime;
            return pressed;
        }

        // Unthrottled, a held input reports true on every frame.
        return pressed;
    }

    public static bool GetLeftDirection(int controllerNum)
    {
        // The 0.05 dead zone ignores slight stick drift, while the keyboard axis counts at any
        // nonzero value; this overload also reads the keyboard whatever the pad number.
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickX, controllerNum) < -0.05f || 
            XCI.GetDPad(XboxDPad.Left, controllerNum) ||
			Input.GetAxis("Horizontal") < 0
        );
    }

    public static bool GetLeftDirection()
    {
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickX, 1) < -0.05f || 
            XCI.GetDPad(XboxDPad.Left, 1) ||
            XCI.GetAxis(XboxAxis.LeftStickX, 2) < -0.05f || 
            XCI.GetDPad(XboxDPad.Left, 2) ||
			Input.GetAxis("Horizontal") < 0
        );
    }

    public static bool GetRightDirection(int controllerNum)
    {
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickX, controllerNum) > 0.05f || 
            XCI.GetDPad(XboxDPad.Right, controllerNum) ||
			Input.GetAxis("Horizontal") > 0
            );
    }

    public static bool GetRightDirection()
    {
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickX, 1) > 0.05f || 
            XCI.GetDPad(XboxDPad.Right, 1) ||
            XCI.GetAxis(XboxAxis.LeftStickX, 2) > 0.05f || 
            XCI.GetDPad(XboxDPad.Right, 2) ||
			Input.GetAxis("Horizontal") > 0
            );
    }

    public static bool GetDownDirection(int controllerNum)
    {
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickY, controllerNum) < -0.05f || 
            XCI.GetDPad(XboxDPad.Down, controllerNum) ||
			Input.GetAxis("Vertical") < 0
            );
    }

    public static bool GetDownDirection()
    {
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickY, 1) < -0.05f || 
            XCI.GetDPad(XboxDPad.Down, 1) ||
            XCI.GetAxis(XboxAxis.LeftStickY, 2) < -0.05f || 
            XCI.GetDPad(XboxDPad.Down, 2) ||
			Input.GetAxis("Vertical") < 0
            );
    }

    public static bool GetUpDirection(int controllerNum)
    {
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickY, controllerNum) > 0.05f || 
            XCI.GetDPad(XboxDPad.Up, controllerNum) ||
			Input.GetAxis("Vertical") > 0
            );
    }

    public static bool GetUpDirection()
    {
        return CheckPressState(
            XCI.GetAxis(XboxAxis.LeftStickY, 1) > 0.05f || 
            XCI.GetDPad(XboxDPad.Up, 1) ||
            XCI.GetAxis(XboxAxis.LeftStickY, 2) > 0.05f || 
            XCI.GetDPad(XboxDPad.Up, 2) ||
			Input.GetAxis("Vertical") > 0
            );
    }

    public static bool GetSubmitButton(int controllerNum)
    {
        // XCI GetButtonDown fires only on the frame the button goes down, but Input.GetButton
        // stays true while held, so a held Submit key repeats under the throttle while a held A
        // button does not.
        return CheckPressState(
            XCI.GetButtonDown(XboxButton.A, controllerNum) || 
            Input.GetButton("Submit")
        );
    }

    public static bool GetSubmitButton()
    {
        return CheckPressState(
            XCI.GetButtonDown(XboxButton.A, 1) || 
            XCI.GetButtonDown(XboxButton.A, 2) ||
			Input.GetButton("Submit")
        );
    }

    public static bool GetCancelButton(int controllerNum)
    {
        return CheckPressState(
            XCI.GetButtonDown(XboxButton.B, controllerNum) || 
            Input.GetButton("Cancel")
        );
    }

    public static bool GetCancelButton()
    {
        return CheckPressState(
            XCI.GetButtonDown(XboxButton.B, 1) || 
            XCI.GetButtonDown(XboxButton.B, 2) ||
            Input.GetButton("Cancel")
        );
    }
}
