/*
 * Plays TestLevel and two custom levels by key words and checks the rendered board, texts, sounds
 * and game state through selection, cancel, moves, claims, blocking, captures, turn order,
 * victory, tie and pause. Most tests begin with StartGame and move with Frames.Move, which presses
 * each key, then Return, and runs two more frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TestLevelTests
{
    /// <summary>
    /// The x scale as text while the object is active in its hierarchy, else "-"; a half-size
    /// transition reads "0.5".
    /// </summary>
    static string Shown(GameObject shown) => shown.activeInHierarchy ? shown.transform.localScale.x.ToString() : "-";

    [Fact]
    public void GameStartsWithTheLevelTheUnitsOnTheirSpawnsAndPlayerOnesTurnTransition()
    {
        // The test host's own arguments name no level file: the game falls back to TestLevel.
        var game = Frames.StartGame();
        var screen = Program.Render();
        Assert.Contains("uiLevelNameText: Level: Test Level", screen);
        Assert.Contains("Control     8  tiles  to  win / 17  unclaimed  tiles  left!", screen);
        Assert.Contains("uiPlayerOneUnitInfoName: Trojan", screen);
        Assert.Same(game.gameBoard.playerOneCenterUnit, game.highlightedUnit);
        // Rows run top first, from y = 4 down to 0, odd rows indented; in "[s1T]" the brackets are
        // the selector, s a spawn tile and 1T player 1's Trojan.
        Assert.Equal(new[]
        {
            " #     s2S   s2M   s2T   s2M   s2S   #",
            "    .     .     .     #     .     .     .",
            " .     #     .     .     .     #     .",
            "    .     .     .     #     .     .     .",
            " #     s1S   s1M  [s1T]  s1M   s1S   #",
        }, Frames.Board());

        var transition = game.uiController.uiPlayerOneTurnTransition;
        // Over five frames the transition shows at scale 0, then at 0.5 for three frames, and is
        // then hidden.
        var zoom = string.Join(" ", Enumerable.Range(0, 5).Select(_ =>
        {
            PlayerLoop.Frame();
            return Shown(transition);
        }));
        Assert.Equal("0 0.5 0.5 0.5 -", zoom);
        Assert.Equal("sndEndTurnClip", Frames.Played());
    }

    [Fact]
    public void AMoveSelectsAUnitPicksAReachableTileCancelsWithBAndMovesOverTheFrames()
    {
        var game = Frames.StartGame();
        var board = game.gameBoard;
        Frames.Press("LeftArrow");
        Frames.Press("LeftArrow");
        // Each LeftArrow steps the highlight one unit left: Trojan at (3,0), Malware at (2,0),
        // Spyware at (1,0).
        var spyware = game.highlightedUnit;
        Frames.Press("Return");
        // Parentheses mark the tiles the Spyware can reach; the selector starts on (2,1).
        Assert.Equal(new[]
        {
            " #     s2S   s2M   s2T   s2M   s2S   #",
            "    .     .     .     #     .     .     .",
            "(.  )  #    (.  )  .     .     #     .", // (0,2) lies next to (0,1)
            "   (.  ) (.  ) [.  ]  #     .     .     .",
            " #     s1S   s1M   s1T   s1M   s1S   #",
        }, Frames.Board());
        // The path from the unit to the selector is drawn as two segments, the selector line's
        // children.
        Assert.Equal(2, board.tileSelectorLine.transform.childCount);
        board.DrawLine(spyware.position, spyware.position); // no path to its own tile: no line
        Frames.Run(1);
        Assert.Equal(0, board.tileSelectorLine.transform.childCount);

        Frames.Press("UpArrow");
        Assert.Equal(new Vector2(2, 2), board.tileSelectorHex.offsetPosition);
        // B on controller 1 cancels: the selector returns to the unit's own tile (1,0), and the
        // line and the reachable marks go.
        Frames.Press("1:B");
        Assert.Equal(PlayerMoveStateEnum.UnitSelection, game.moveState);
        Assert.Equal(new Vector2(1, 0), board.tileSelectorHex.offsetPosition);
        Assert.Equal(0, board.tileSelectorLine.transform.childCount);
        Assert.DoesNotContain("(", string.Concat(Frames.Board()));

        Frames.Press("Return");
        var start = spyware.transform.position;
        // This Return is a new press because the frame before held nothing; the transform starts
        // moving while the board position stays (1,0) until the move ends three frames later.
        PlayerLoop.Frame("Return");
        Assert.NotEqual(start, spyware.transform.position);
        Assert.Equal(new Vector2(1, 0), spyware.position);
        Frames.Run(3);
        Assert.Equal(new Vector2(2, 1), spyware.position);

        // The Trojan's only free neighbour now holds the Spyware: it is blocked and skipped.
        var trojan = game.highlightedUnit;
        Assert.Same(board.playerOneCenterUnit, trojan);
        // Selecting the blocked Trojan passes the highlight on to a Malware and stays in unit
        // selection.
        Frames.Press("Return");
        Assert.True(trojan.isBlocked);
        Assert.Equal(GameUnitTypeEnum.Malware, game.highlightedUnit.unitType);
        Assert.Equal(PlayerMoveStateEnum.UnitSelection, game.moveState);
    }

    [Fact]
    public void WhenEveryUnitLeftIsBlockedNoneIsHighlightedAndInputStillRuns()
    {
        // Boxed: player 1's units stand between void tiles, so each one is blocked when selected.
        var lastScreen = Frames.PlayLevel("Boxed", "Return\n\n" + string.Concat(Enumerable.Repeat("Return\n\n", 6)) + "LeftArrow\n\n");
        // Return starts the game, six Return presses try each unit, and LeftArrow then moves the
        // selector; the expected row has it on the Malware at (4,0).
        Assert.Contains(" #     s1S   s1M   s1T  [s1M]  s1S   #", lastScreen.Select(l => l.TrimEnd()));
        // With no unit highlighted, no unit info name is shown.
        Assert.DoesNotContain(lastScreen, l => l.StartsWith("uiPlayerOneUnitInfoName"));
    }

    [Fact]
    public void ADirectionWithNoOtherReachableTileKeepsTheSelectorOnTheUnitsOneTile()
    {
        var game = Frames.StartGame();
        var trojan = game.highlightedUnit;
        Frames.Press("Return");
        Frames.Press("LeftArrow");
        Frames.Press("UpArrow");
        // LeftArrow and UpArrow find no other reachable tile, so the selector stays on (2,1).
        Assert.Equal(new Vector2(2, 1), game.gameBoard.tileSelectorHex.offsetPosition);
        Frames.Move();
        Assert.Equal(new Vector2(2, 1), trojan.position);
        // The Trojan's move brings player 1 to 4 of the 8 tiles needed to win.
        Assert.Contains("uiPlayerOneTilesClaimedText: 4/8", Program.Render());
    }

    /// <summary>
    /// Plays player 1's two moves and player 2's first, leaving player 2 one move.
    /// </summary>
    static GameManager OpeningMoves()
    {
        var game = Frames.StartGame();
        Frames.Move("LeftArrow", "LeftArrow", "Return"); // Spyware (1,0) to (2,1) over (1,1)
        Frames.Move("RightArrow", "Return");            // Malware (4,0) to (4,1)
        Frames.Move("Return");                          // player 2's Trojan (3,4) to (2,3)
        return game;
    }

    [Fact]
    public void EachUnitTypeClaimsItsTilesAndTheCountsAndTheBarFollow()
    {
        OpeningMoves();
        // Player 1 holds (1,1), (2,1) and (4,1), player 2 holds (1,3), (2,3), (2,2) and (3,2), and
        // vacated spawns show a bare s; 17 minus 3 and 4 leaves the 10 unclaimed tiles checked
        // below.
        Assert.Equal(new[]
        {
            " #     s2S  [s2M]  s     s2M   s2S   #",
            "    .     2     22T   #     .     .     .",
            " .     #     2     2     .     #     .",
            "    .     1     11S   #     11M   .     .",
            " #     s     s1M   s1T   s     s1S   #",
        }, Frames.Board());
        var screen = Program.Render();
        Assert.Contains("uiPlayerOneTilesClaimedText: 3/8", screen);
        Assert.Contains("uiPlayerTwoTilesClaimedText: 4/8", screen);
        Assert.Contains("10  unclaimed  tiles  left!", screen);
        // Render lists each OnGUI box of nonzero width; the claim bar is expected as these two
        // boxes.
        Assert.Contains("GUI box at 440,621 size 70x72", screen);
        Assert.Contains("GUI box at 746,621 size 94x72", screen);
    }

    [Fact]
    public void TwoMovesEndATurnAndTheTurnCountRisesAfterPlayerTwo()
    {
        var game = Frames.StartGame();
        var ui = game.uiController;
        Frames.Move("Return");
        // Each player has two moves a turn, so one move leaves player 1 with one.
        Assert.Equal((PlayerEnum.Player1, 1), (game.currentPlayer, game.movesRemaining));
        Frames.Move("Return");
        // After player 1's second move, player 2 moves with two action points and player 1's show
        // 0.
        Assert.Equal((PlayerEnum.Player2, 2, "2", "0"), (game.currentPlayer, game.movesRemaining, ui.uiPlayerTwoActionPoints.text, ui.uiPlayerOneActionPoints.text));
        Assert.Same(game.gameBoard.playerTwoCenterUnit, game.highlightedUnit);
        Assert.Equal((ui.playerTwoColor, ui.inactivePlayerColor), (ui.uiPlayerTwoSideBarPanel.color, ui.uiPlayerOneSideBarPanel.color));
        Assert.True(ui.uiPlayerTwoTurnTransition.activeSelf);
        // The turn count stays at 1 until player 2 has moved too.
        Assert.Equal(1, game.turn);

        Frames.Move("Return");
        Frames.Move("Return");
        // Two more moves end player 2's turn and raise the turn to 2.
        Assert.Equal((PlayerEnum.Player1, 2, "2"), (game.currentPlayer, game.turn, ui.uiPlayerOneTurnCount.text));
        Assert.Equal(ui.playerOneColor, ui.uiPlayerOneSideBarPanel.color);
    }

    [Fact]
    public void MovingOntoAnEnemyTakesItsLastClaimedTilesAndSendsItToItsSpawn()
    {
        var game = OpeningMoves();
        // Player 2's second move ends its turn; Played then clears the sounds so that the combat
        // clip is looked for only among the next move's.
        Frames.Move("RightArrow", "Return"); // player 2's Malware (4,4) to (4,3)
        var trojan = game.gameBoard.playerTwoCenterUnit;
        Frames.Played();
        Frames.Move("LeftArrow", "LeftArrow", "Return", "UpArrow"); // the Spyware onto the Trojan
        // The captured Trojan is back on its spawn (3,4) with no last claimed tiles, and the four
        // tiles it claimed now show player 1.
        Assert.Equal(new Vector2(3, 4), trojan.position);
        Assert.Null(trojan.lastClaimedNodes);
        Assert.Equal(new[]
        {
            " #     s2S   s2M   s2T   s     s2S   #",
            "    .     1     11S   #     22M   .     .",
            " .     #     1     1     .     #     .",
            "    .     1     1     #     11M   .     .",
            " #     s    [s1M]  s1T   s     s1S   #",
        }, Frames.Board());
        Assert.Contains("sndCombatResolutionClip", Frames.Played());
        // Two auto-destroying objects appear with the capture and are gone four frames, one
        // second, later.
        Assert.Equal(2, Object.FindObjectsOfType<AutoDestroyObject>().Length);
        Frames.Run(4);
        Assert.Empty(Object.FindObjectsOfType<AutoDestroyObject>());
    }

    static GameManager PlayTwoTurns(params PlayerEnum[] holdingTheTarget)
    {
        var game = Frames.StartGame();
        // A count of 10 is over the 8 tiles needed to win, set before any move is made.
        foreach (var player in holdingTheTarget) game.gameBoard.claimedTileCounts[player] = 10;
        Frames.Move("Return");
        Frames.Move("Return");
        // One turn each is not yet enough: the game is still running.
        Assert.Equal(GameStateEnum.Running, game.gameState);
        Frames.Move("Return");
        Frames.Move("Return");
        return game;
    }

    [Fact]
    public void HoldingTheTargetForMoreThanTurnheldChecksWins()
    {
        var game = PlayTwoTurns(PlayerEnum.Player1);
        // After the second pair of turns, player 1, holding the target, wins.
        Assert.Equal(GameStateEnum.GameOver, game.gameState);
        Assert.True(game.uiController.uiPlayerOneUnoIndicator.gameObject.activeSelf);
        Assert.False(game.uiController.uiPlayerTwoUnoIndicator.gameObject.activeSelf);
        var played = Frames.Played();
        Assert.Contains("sndUnoIndicatorClip", played); // at player 2's turn transition
        Assert.EndsWith("sndGameOverClip", played);
        var screen = Program.Render();
        Assert.Contains("uiGameOverWinnerText: Player1 wins!", screen);
        Assert.Contains("uiGameOverPlayerOneTilesClaimedText: Territory:  12/17", screen);
        Assert.Contains("uiGameOverPlayerTwoTilesClaimedText: Territory:  4/17", screen);
        // New Game is the button selected first on the game over screen.
        Assert.Contains("selected: uiGameOverNewGameBtn", screen);
    }

    [Fact]
    public void AfterATieTheArrowsSwitchTheGameOverButtonsAndReturnFiresOne()
    {
        var game = PlayTwoTurns(PlayerEnum.Player1, PlayerEnum.Player2);
        Assert.Equal(GameStateEnum.GameOver, game.gameState);
        Assert.Contains("uiGameOverWinnerText: It's a tie!", Program.Render());
        // RightArrow and LeftArrow move the selection between the two game over buttons.
        Frames.Press("RightArrow");
        Assert.Contains("selected: uiGameOverMainMenuBtn", Program.Render());
        Frames.Press("LeftArrow");
        Assert.Contains("selected: uiGameOverNewGameBtn", Program.Render());
        // Return on New Game reloads TestLevel with a new, running game manager.
        Frames.Press("Return");
        Assert.Equal("TestLevel", Application.loadedLevelName);
        Assert.NotSame(game, Frames.Find<GameManager>());
        Assert.Equal(GameStateEnum.Running, Frames.Find<GameManager>().gameState);

        // A second game, won by player 2, checks the Main Menu button.
        PlayTwoTurns(PlayerEnum.Player2);
        Frames.Press("RightArrow");
        Frames.Press("Return");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void EscapeOrAControllersStartPausesAndOnlyThatControllersStartLiftsIt()
    {
        var game = Frames.StartGame();
        var pauseScreen = game.uiController.uiPauseScreen;
        Frames.Press("Escape");
        // Escape pauses and shows the pause screen; Return then resumes.
        Assert.Equal((GameStateEnum.Paused, true), (game.gameState, pauseScreen.activeSelf));
        Assert.Contains("uiPauseScreen: Paused", Program.Render());
        Frames.Press("Return");
        Assert.Equal((GameStateEnum.Running, false), (game.gameState, pauseScreen.activeSelf));

        // A controller's Start pauses for that player; another controller's Start is ignored until
        // the pausing controller resumes.
        Frames.Press("2:Start");
        Assert.Equal((GameStateEnum.Paused, PlayerEnum.Player2), (game.gameState, game.pausingPlayer));
        Frames.Press("1:Start");
        Assert.Equal(GameStateEnum.Paused, game.gameState);
        Frames.Press("2:Start");
        Assert.Equal(GameStateEnum.Running, game.gameState);

        Frames.Press("1:Start");
        // While paused by controller 1, Escape leaves for the main menu.
        Frames.Press("Escape");
        Assert.Equal("MainMenu", Application.loadedLevelName);

        Frames.StartGame();
        // RightControl and F12 held in the same frame leave a game for the main menu.
        Frames.Press("RightControl", "F12");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
