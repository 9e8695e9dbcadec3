/*
 * Loops a UI Text through fade in, hold, fade out and hidden phases, then back to fade in. Start
 * takes the text's starting colour as the opaque target, so it must run before Update. tempTime is
 * the shared countdown for the Hold and Hidden phases.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInFadeOut : MonoBehaviour
{
    Text textComp;
    Color FullColor = Color.white;
    Color HiddenColor = Color.white;

    public enum FadeState
    {
        In,
        Out,
        Hold,
        Hidden
    }

    public FadeState currState;
    float tempTime;
    public float fadeInSpeed = 10;
    public float fadeOutSpeed = 10;
    public float holdTime = 1;
    public float hiddenTime = 1;

    void Start()
    {
        textComp = GetComponent<Text>();

        FullColor = textComp.color;

        // Same RGB with zero alpha, so the fade changes only transparency.
        HiddenColor = new Color(FullColor.r, FullColor.g, FullColor.b, 0);

        currState = FadeState.In;
    }


    void Update()
    {

        if (currState == FadeState.In)
        {
            // Each frame closes a fadeInSpeed × deltaTime share of the remaining gap, e.g. 10 ×
            // 0.02 s = 20%, and lands on the target once that share reaches 1.
            textComp.color = Color.Lerp(textComp.color, FullColor, fadeInSpeed * Time.deltaTime);

            if (textComp.color == FullColor)
            {
                currState = FadeState.Hold;
                tempTime = holdTime;
            }
        }
        else if (currState == FadeState.Out)
        {
            textComp.color = Color.Lerp(textComp.color, HiddenColor, fadeOutSpeed * Time.deltaTime);

            if (textComp.color == HiddenColor)
            {
                currState = FadeState.Hidden;
                tempTime = hiddenTime;
            }
        }
        else if (currState == FadeState.Hold)
        {
            tempTime -= Time.deltaTime;

            if (tempTime <= 0)
            {
                currState = FadeState.Out;
            }
        }
        else if (currState == FadeState.Hidden)
        {
            tempTime -= Time.deltaTime;

            if (tempTime <= 0)
            {
                currState = FadeState.In;
            }
        }
    }
}
