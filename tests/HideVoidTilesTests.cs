/*
 * Starts the built player as a child process on a named level and checks the last screen it
 * prints, with hidden void tiles and under a comma-decimal culture.
 */
using System.Linq;
using Xunit;

public class HideVoidTilesTests
{
    [Fact]
    public void ALevelThatHidesItsVoidTilesShowsThemBlankAndAMoveStillPlays()
    {
        var lastScreen = Frames.PlayLevel("HideVoid", "Return\n\n\n\nReturn\n\nReturn\n\n\n\n");

        // Skip(1) drops the rest of the frame header left after splitting on the frame marker, so
        // the next three lines are board rows.
        Assert.Equal(new[]
        {
            "       s2S   s2M   s2T   s2M   s2S",
            "    .     1     11T         .     .     .",
            "       s1S  [s1M]  s     s1M   s1S",
        }, lastScreen.Skip(1).Take(3).Select(l => l.TrimEnd()));
        Assert.Contains("uiLevelNameText: Level: Hidden Void", lastScreen);
    }

    [Fact]
    public void ADottedVictoryPercentageReadsTheSameWhereTheDecimalSeparatorIsAComma()
    {
        var lastScreen = Frames.PlayLevel("Boxed", "Return\n\n\n", "de_DE.UTF-8");

        Assert.Contains("uiVictoryControlAmountText: Control     3  tiles  to  win / 6  unclaimed  tiles  left!", lastScreen);
    }
}
