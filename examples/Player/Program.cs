// What Unity's player does for this game, on a terminal: it loads scene 0, runs a frame for each
// line of standard input (the words of the line are the keys held in that frame), and prints the
// screen as text whenever it changes. Command-line arguments are left to the scripts.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        PlayerLoop.Begin(Scenes.BuildOrder);
        var lastScreen = "";
        for (var line = ""; line != null && !PlayerLoop.QuitRequested; line = Console.ReadLine())
        {
            PlayerLoop.Frame(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            var screen = Render();
            if (screen != lastScreen || AudioSource.played.Count > 0)
            {
                Console.WriteLine("== frame " + Time.frameCount + ": " + Application.loadedLevelName);
                Console.Write(screen);
                if (AudioSource.played.Count > 0) Console.WriteLine("sound: " + string.Join(", ", AudioSource.played));
                lastScreen = screen;
            }
            AudioSource.played.Clear();
        }
    }

    /// The screen as text: the board, each active text and image, the selected button and the GUI boxes.
    public static string Render()
    {
        var screen = new StringBuilder();
        var board = UnityEngine.Object.FindObjectOfType<GameBoard>();
        for (var y = (board?.BoardLayout?.Length ?? 0) - 1; y >= 0; y--)
        {
            screen.Append(y % 2 == 1 ? "   " : "");
            for (var x = 0; x < board.BoardLayout[y].Length; x++)
                screen.Append(Tile(board, board.GetHexTile(x, y)));
            screen.AppendLine();
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
            screen.AppendLine(text.name + ": " + Regex.Replace(text.text, "<[^>]*>", "").Replace("\n", " / ")
                + (text.color.a < 1 ? $" (alpha {text.color.a:0.00})" : "")
                + (text.transform.localScale != Vector3.one ? $" (scale {text.transform.localScale.x:0.00})" : ""));
        foreach (var image in UnityEngine.Object.FindObjectsOfType<Image>())
            screen.AppendLine(image.name + ": image " + image.color);
        var selected = EventSystem.current.currentSelectedGameObject;
        if (selected != null) screen.AppendLine("selected: " + selected.name);
        foreach (var (rect, color) in GUI.boxes.Where(b => b.rect.width > 0))
            screen.AppendLine($"GUI box at {rect.x:0},{rect.y:0} size {rect.width:0}x{rect.height:0} {color}");
        return screen.ToString();
    }

    /// A tile as five characters: the selector [ ] or a reachable tile ( ), the tile's type or
    /// claim (# void, . unclaimed, 1 or 2 claimed by that player, s spawn), and the unit on it
    /// (its owner and the first letter of its type). A hidden tile is blank.
    static string Tile(GameBoard board, HexTile tile)
    {
        if (!tile.gameObject.activeSelf) return "      ";
        var unit = board.allUnits.FirstOrDefault(u => u.position == tile.offsetPosition);
        var selector = board.tileSelectorHex.offsetPosition == tile.offsetPosition;
        var reachable = tile.borderMaterial != null && tile.borderMaterial.color == board.tileColorSelectableTileBorder;
        return (selector ? "[" : reachable ? "(" : " ")
            + (tile.isClaimed ? ((int)tile.claimedBy).ToString() : "#.ss"[(int)tile.tileType].ToString())
            + (unit == null ? "  " : (int)unit.owner + unit.unitType.ToString().Substring(0, 1))
            + (selector ? "]" : reachable ? ")" : " ") + " ";
    }
}
