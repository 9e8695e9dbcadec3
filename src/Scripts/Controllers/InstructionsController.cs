/*
 * Shows one slide at a time: throttled left and right input steps a clamped index through Slides
 * and activates only that slide, while cancel plays a clip and loads the main menu 0.5 s later
 * through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionsController : MonoBehaviour
{
    public SoundManager soundManager;
    public AudioClip sndSlideChangedClip;
    public AudioClip sndReturnToMainMenuClip;

    public RectTransform[] Slides;
    public int currentSlide;

    void Start()
    {
        InputHelper.ThrottleInput = true;
        this.SetSlide(0);
    }

    void Update()
    {
        if (InputHelper.GetLeftDirection()) this.PrevSlide();
        else if (InputHelper.GetRightDirection()) this.NextSlide();

        if (InputHelper.GetCancelButton())
        {
            SoundManager.instance.PlaySingle(this.sndReturnToMainMenuClip);
            Invoke("ReturnToMainMenu", 0.5f);
            return;
        }
    }

    void ReturnToMainMenu()
    {
        Application.LoadLevel("MainMenu");
    }

    public void NextSlide()
    {
        SetSlide(this.currentSlide + 1);
    }

    public void PrevSlide()
    {
        SetSlide(this.currentSlide - 1);
    }

    public void SetSlide(int idx)
    {
        int newIdx = Mathf.Clamp(idx, 0, Slides.Length - 1);
        // Pressing past either end plays nothing. Start's SetSlide(0) also stops here when
        // currentSlide is already 0, so slides keep the active state the scene gave them.
        if (newIdx == this.currentSlide) return;
        SoundManager.instance.PlaySingle(this.sndSlideChangedClip);

        this.currentSlide = newIdx;
        for (int i = 0; i < Slides.Length; i++)
        {
            Slides[i].gameObject.SetActive(i == this.currentSlide);
        }
    }
}
