/*
 * Drives a vertical button menu: each frame, throttled up or down input from InputHelper moves a
 * clamped index through MenuItems, selects that button and plays a change clip, and submit invokes
 * the current button's onClick handlers. NewGame and ShowInstructions play a confirm clip and load
 * a scene 0.25 s later through Invoke, while Exit quits at once. Start turns on InputHelper's
 * static throttle before this component reads any input.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public SoundManager soundManager;
    public AudioClip sndItemSelectionChangedClip;
    public AudioClip sndItemSelectionConfirmedClip;

    public Button[] MenuItems;
    public int currentMenuItem;

    void Update()
    {
        if (InputHelper.GetUpDirection())
        {
            this.PreviousMenuItem();
        }
        else if (InputHelper.GetDownDirection())
        {
            this.NextMenuItem();
        }

        if (InputHelper.GetSubmitButton())
        {
            // Runs the click handlers wired to the current button in the scene, the same as a
            // mouse click would.
            this.MenuItems[this.currentMenuItem].onClick.Invoke();
            return;
        }
    }

    public void HighlightMenuItem(int idx)
    {
        this.currentMenuItem = idx;
        this.UpdateSelectedMenuItem();
    }

    private void NextMenuItem()
    {
        // Clamped, not wrapped: down on the last item leaves the index at Length - 1 but still
        // reselects that button and replays the change sound.
        this.currentMenuItem = Mathf.Clamp(this.currentMenuItem + 1, 0, this.MenuItems.Length - 1);
        this.UpdateSelectedMenuItem();
    }

    private void PreviousMenuItem()
    {
        this.currentMenuItem = Mathf.Clamp(this.currentMenuItem - 1, 0, this.MenuItems.Length - 1);
        this.UpdateSelectedMenuItem();
    }

    private void UpdateSelectedMenuItem()
    {
        this.MenuItems[this.currentMenuItem].Select();
        SoundManager.instance.PlaySingle(this.sndItemSelectionChangedClip);
    }

    void Start()
    {
        InputHelper.ThrottleInput = true;
        // Selecting the starting item also plays the change clip once when the menu opens.
        this.UpdateSelectedMenuItem();
    }

   
    public void NewGame()
    {
        SoundManager.instance.PlaySingle(this.sndItemSelectionConfirmedClip);
        // Invoke finds the method by its name string, so renaming StartNewGame breaks this call
        // without a compile error.
        Invoke("StartNewGame", 0.25f);
    }
    void StartNewGame()
    {
        Application.LoadLevel("TestLevel");
    }

    public void ShowInstructions()
    {
        SoundManager.instance.PlaySingle(this.sndItemSelectionConfirmedClip);
        Invoke("LoadInstructionsScene", 0.25f);
    }

    void LoadInstructionsScene()
    {
        Application.LoadLevel("Instructions");
    }

    void ShowOptions()
    {

    }

    public void Exit()
    {
        SoundManager.instance.PlaySingle(this.sndItemSelectionConfirmedClip);
        Application.Quit();
    }
}
