using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class HideVoidTilesTests
{
    [Fact]
    public void ALevelThatHidesItsVoidTilesShowsThemBlankAndAMoveStillPlays()
    {
        // examples/Player with the level name on its command line, as a person starts it.
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Player.dll")}\" HideVoid")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var player = Process.Start(start);
        player.StandardInput.Write("Return\n\n\n\nReturn\n\nReturn\n\n\n\n");
        player.StandardInput.Close();
        var lastScreen = player.StandardOutput.ReadToEnd().Split("== frame").Last().Split('\n');
        player.WaitForExit();

        Assert.Equal(new[]
        {
            "       s2S   s2M   s2T   s2M   s2S",
            "    .     1     11T         .     .     .",
            "       s1S  [s1M]  s     s1M   s1S",
        }, lastScreen.Skip(1).Take(3).Select(l => l.TrimEnd()));
        Assert.Contains("uiLevelNameText: Level: Hidden Void", lastScreen);
    }
}
