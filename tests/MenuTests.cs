using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static MainMenuManager OpenMenu()
    {
        Frames.Begin();
        // One frame after Begin runs each Start, so the menu manager is set up before any key is
        // pressed.
        PlayerLoop.Frame();
        return Frames.Find<MainMenuManager>();
    }

    [Fact]
    public void MenuMovesAndClampsTheSelectionAndReturnFiresTheSelectedItem()
    {
        var menu = OpenMenu();
        // UpArrow on the first item leaves the index at 0; Played then clears its sounds so that
        // only the next press's clip is checked.
        Frames.Press("UpArrow");
        Assert.Equal(0, menu.currentMenuItem);
        Frames.Played();
        Frames.Press("DownArrow");
        Assert.Equal("Instructions", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal("sndItemSelectionChangedClip", Frames.Played());
        Frames.Press("Return");
        // The scene name is expected to change only one frame after the two frames of the press.
        Frames.Run(1);
        Assert.Equal("Instructions", Application.loadedLevelName);

        menu = OpenMenu();
        Frames.Press("DownArrow");
        Frames.Press("DownArrow");
        Frames.Press("DownArrow");
        Assert.Equal("Exit", EventSystem.current.currentSelectedGameObject.name);
        Assert.False(PlayerLoop.QuitRequested);
        Frames.Press("Return");
        Assert.True(PlayerLoop.QuitRequested);

        menu = OpenMenu();
        menu.HighlightMenuItem(1);
        Frames.Played();
        Frames.Press("Return");
        Assert.Equal("sndItemSelectionConfirmedClip", Frames.Played());
        Frames.Run(1);
        Assert.Equal("Instructions", Application.loadedLevelName);
    }

    [Fact]
    public void InstructionsChangeAndClampSlidesAndEscapeReturnsToTheMainMenu()
    {
        OpenMenu().HighlightMenuItem(1);
        Frames.Press("Return");
        Frames.Run(2);
        var instructions = Frames.Find<InstructionsController>();
        // Each slide's activeSelf as a digit, e.g. "010" when only the middle slide is shown.
        string Shown() => string.Concat(instructions.Slides.Select(s => s.gameObject.activeSelf ? 1 : 0));

        Frames.Played();
        Frames.Press("LeftArrow");
        Assert.Equal(("100", ""), (Shown(), Frames.Played()));
        Frames.Press("RightArrow");
        Assert.Equal(("010", "sndSlideChangedClip"), (Shown(), Frames.Played()));
        // Two presses from the middle slide: the first reaches the last slide, the second is
        // clamped and plays nothing, so a single clip name is expected.
        Frames.Press("RightArrow");
        Frames.Press("RightArrow");
        Assert.Equal(("001", "sndSlideChangedClip"), (Shown(), Frames.Played()));
        Frames.Press("LeftArrow");
        Assert.Equal(("010", "sndSlideChangedClip"), (Shown(), Frames.Played()));

        Frames.Press("Escape");
        Assert.Equal("sndReturnToMainMenuClip", Frames.Played());
        Assert.Equal("Instructions", Application.loadedLevelName);
        Frames.Run(1);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void TitleFadesOutAndInAgainAsTheFramesGoBy()
    {
        Frames.Begin();
        var title = Frames.Find<FadeInFadeOut>().GetComponent<Text>();
        var alphas = string.Concat(Enumerable.Range(0, 12).Select(_ =>
        {
            PlayerLoop.Frame();
            return title.color.a;
        }));
        // One character per frame's alpha: opaque in frames 1 to 5, transparent in 6 to 10 and
        // opaque again in 11 and 12.
        Assert.Equal("111110000011", alphas);
    }
}
