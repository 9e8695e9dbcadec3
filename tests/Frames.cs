using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share the engine's static world, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Runs the example's scenes with the stand-in's player loop, as examples/Player does.
static class Frames
{
    public static void Begin() => PlayerLoop.Begin(Scenes.BuildOrder);

    /// One frame with these keys held, then one with none, so that the next press is new.
    public static void Press(params string[] keys)
    {
        PlayerLoop.Frame(keys);
        PlayerLoop.Frame();
    }

    public static void Run(int frames)
    {
        for (var i = 0; i < frames; i++) PlayerLoop.Frame();
    }

    /// From the main menu, New Game: TestLevel is loaded and started.
    public static GameManager StartGame()
    {
        Begin();
        PlayerLoop.Frame();
        Press("Return");
        // The level load takes effect on the frame after the press.
        PlayerLoop.Frame();
        // Menu and start-up sounds are dropped, so a test hears only what follows.
        AudioSource.played.Clear();
        return Find<GameManager>();
    }

    /// Presses each key in turn, then Return, and runs the frames that the move takes.
    public static void Move(params string[] keys)
    {
        foreach (var key in keys) Press(key);
        Press("Return");
        Run(2);
    }

    /// The board as the example prints it, top row first.
    public static string[] Board() =>
        Program.Render().Split('\n').Take(Find<GameBoard>().BoardLayout.Length).Select(l => l.TrimEnd()).ToArray();

    /// Runs examples/Player with the level name on its command line, as a person starts it, types
    /// the input's lines, checks that it ends well and returns its last screen.
    public static string[] PlayLevel(string level, string input, string culture = null)
    {
        // The path is quoted so a base directory with spaces stays one argument.
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(System.AppContext.BaseDirectory, "Player.dll")}\" {level}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        // Only the child gets this locale, which .NET on Unix reads for its current culture; the
        // test process keeps its own.
        if (culture != null) start.Environment["LC_ALL"] = culture;
        using var player = Process.Start(start);
        player.StandardInput.Write(input);
        // Closing input marks its end, so the player can finish and exit; until then ReadToEnd
        // would keep waiting.
        player.StandardInput.Close();
        // Screens are split on their "== frame" header. The last piece begins with the rest of
        // that header line, so callers skip its first line.
        var lastScreen = player.StandardOutput.ReadToEnd().Split("== frame").Last().Split('\n');
        // Output is read to the end before waiting, so a full output pipe cannot stall the child
        // while this waits.
        player.WaitForExit();
        Assert.Equal(0, player.ExitCode);
        return lastScreen;
    }

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    public static string Played()
    {
        var played = string.Join(",", AudioSource.played);
        // Cleared on each call, so the next call reports only what played since.
        AudioSource.played.Clear();
        return played;
    }
}
