/*
 * Counts the submits a probe behaviour takes in a one-scene world, to check that throttling drops
 * a press inside the throttle time.
 */
using UnityEngine;
using Xunit;

public class InputHelperTests
{
    class SubmitCounter : MonoBehaviour
    {
        public int taken;

        void Update()
        {
            if (InputHelper.GetSubmitButton()) taken++;
        }
    }

    [Fact]
    public void ThrottleIgnoresASecondPressInsideThrottleTimeAndTakesOneAfterIt()
    {
        var throttleTime = InputHelper.ThrottleTime;
        InputHelper.ThrottleInput = true;
        InputHelper.ThrottleTime = 0.3f; // a frame is 0.25 s
        try
        {
            SubmitCounter counter = null;
            PlayerLoop.Begin(("Probe", () => counter = new GameObject("Probe").AddComponent<SubmitCounter>()));
            // Frames end at 0.25, 0.5 and 0.75 s with Return held throughout; the second is 0.25 s
            // after the first take, under 0.3, so only the third is taken.
            PlayerLoop.Frame("Return");
            Assert.Equal(1, counter.taken);
            PlayerLoop.Frame("Return");
            Assert.Equal(1, counter.taken);
            PlayerLoop.Frame("Return");
            Assert.Equal(2, counter.taken);
        }
        finally
        {
            InputHelper.ThrottleTime = throttleTime;
        }
    }
}
