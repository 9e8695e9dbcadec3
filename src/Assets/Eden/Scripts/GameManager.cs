/*
 * Runs a two-player, turn-based hex board game in Unity. Start reads a level text file into
 * LevelData, sets up the GameBoard and highlights the first unit. Update then acts on gameState
 * and turnState each frame. During input, a direction cycles through the current player's cached
 * units, submit selects one, later directions move the tile selector over reachable nodes, and a
 * second submit starts PerformMove, which steps the unit every frame until it arrives, resolves
 * combat and either returns to input or calls EndTurn. currentPlayer, moveState, turnState,
 * highlightedUnit, playerUnits and currentUnitIndex are shared across these methods, and
 * CacheUnitSelectionOrder has to be re-run whenever the player or any unit's moved or blocked flag
 * changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    #region Level Editor fields

    /// <summary>
    /// Used when no level name is passed on the command line; ParseLevelFile overwrites it with the
    /// loaded resource and falls back to Levels/TestLevel when it is null.
    /// </summary>
    public TextAsset levelFile;

    #endregion

    #region UI fields

    public UIController uiController;

    #endregion

    #region Audio fields

    public SoundManager soundManager;
    /// <summary>
    /// The selection clip plays on every directional step in either move state, and the confirmed
    /// clip plays both when a unit is chosen and when its move starts.
    /// </summary>
    public AudioClip sndUnitTileSelectionClip;
    public AudioClip sndUnitTileSelectionConfirmedClip;
    public AudioClip sndCombatResolutionClip;
    public AudioClip sndEndTurnClip;
    public AudioClip sndGameOverClip;
    public AudioClip sndUnoIndicatorClip;

    #endregion

    #region Particle fields

    /// <summary>
    /// Prefabs are chosen by the attacking (current) player rather than the defeated unit's owner;
    /// a null prefab simply plays nothing.
    /// </summary>
    public GameObject vfxPlayerOneCombatResolution;
    public GameObject vfxPlayerTwoCombatResolution;
    public GameObject vfxPlayerOneRespawn;
    public GameObject vfxPlayerTwoRespawn;

    #endregion

    #region Gameplay fields

    /// <summary>
    /// Starts at 1 and only increments when control passes back to Player1, so it counts full
    /// rounds, not single turns.
    /// </summary>
    public int turn;

    // How long, in turns, a player has to hold control of a map over
    // a certain percentage to trigger a victory.
    public float victoryAmount = 0.5F;
    /// <summary>
    /// Overwritten in Start by the level's turnheld value. Victory needs a counter strictly greater
    /// than this, so with 1 the threshold must hold at two consecutive turn ends.
    /// </summary>
    public int victoryTurnsRequired = 1;
    /// <summary>
    /// Both counters are updated at every turn end, including the opponent's, and drop back to 0 as
    /// soon as the player falls below victoryAmount.
    /// </summary>
    public int player1VictoryTurns = 0;
    public int player2VictoryTurns = 0;

    // Whose turn is it?
    public PlayerEnum startingPlayer = PlayerEnum.Player1;
    /// <summary>
    /// Its integer value is passed to InputHelper as the controller number, so only that player's
    /// pad drives gameplay input.
    /// </summary>
    public PlayerEnum currentPlayer;

    // How many moves do players make, per turn?
    public int movesPerTurn = 2;
    /// <summary>
    /// Reset to movesPerTurn in Start and EndTurn, and decremented once per completed move;
    /// reaching 0 ends the turn.
    /// </summary>
    public int movesRemaining;

    /// Time, in seconds, that is required to pass between inputs.
    public float inputThrottle = 0.25F;

    #endregion

    #region Unit selection state

    /// <summary>
    /// Unit under the tile selector while choosing; set to null after each completed move.
    /// CancelSelectedUnit reads its position, so it must be set while a destination is being
    /// picked.
    /// </summary>
    public GameUnit highlightedUnit;
    /// <summary>
    /// Only a Start press from this player can unpause through HandleStartButtonInput; the submit
    /// button in the paused state has no such check.
    /// </summary>
    public PlayerEnum pausingPlayer;

    /// <summary>
    /// Current player's units that have neither moved nor been blocked, ordered by
    /// CacheUnitSelectionOrder; rebuilt from scratch each time.
    /// </summary>
    List<GameUnit> playerUnits;
    /// <summary>
    /// Index into playerUnits; CacheUnitSelectionOrder resets it to 2, or to 0 when fewer than
    /// three units remain.
    /// </summary>
    int currentUnitIndex = 2; // Center unit

    #endregion

    #region State enums

    public GameStateEnum gameState;
    public TurnStateEnum turnState;
    /// <summary>
    /// UnitSelection means directions cycle units; PickDestination means directions move the
    /// selector over the selected unit's movement graph.
    /// </summary>
    public PlayerMoveStateEnum moveState = PlayerMoveStateEnum.UnitSelection;

    #endregion

    #region Game field

    public GameBoard gameBoard;
    public LevelData levelData;

    /// Internal timer to prevent directional input from being passed
    /// too quickly, resulting in frustratingly overactive inputs.
    float inputTimer;

    /// <summary>
    /// Any value other than Player1 maps to Player1, so this is only a true opposite for the two
    /// players.
    /// </summary>
    public PlayerEnum inactivePlayer
    {
        get
        {
            return (currentPlayer == PlayerEnum.Player1 ? PlayerEnum.Player2 : PlayerEnum.Player1);
        }
    }

    #endregion

    /// <summary>
    /// Starts a new game in the current level.
    /// </summary>
    public void NewGame()
    {
        // Reloading the scene recreates this component, so every field is reset by a fresh Start.
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Returns to the game's main menu.
    /// </summary>
    public void GoToMainMenu()
    {
        // Loads by scene name, while the pause menu and debug shortcut load scene index 0.
        Application.LoadLevel("MainMenu");
    }

	/// <summary>
	/// Sets the game to its default state.
	/// </summary>
	void Start ()
    {
        var args = new List<string>(Environment.GetCommandLineArgs());
        // The first command-line element is the executable path; after removing it, args[0] is the
        // first user argument, read as a level name under Resources/Levels.
        args.RemoveAt(0);

        InputHelper.ThrottleInput = true;

        turn = 1;
        currentPlayer = startingPlayer;
        // Both counters must be set before the first input frame; EndTurn resets them again for
        // each later turn.
        movesRemaining = movesPerTurn;

        // This level data is from a text file.
        if (args.Count > 0)
        {
            levelData = ParseLevelFile(args[0]);
        }
        else
        {
            levelData = ParseLevelFile();
        }
        

        // The file's values replace the inspector defaults for victoryAmount and
        // victoryTurnsRequired.
        victoryAmount = levelData.victoryPercentage;
        victoryTurnsRequired = levelData.turnsHeld;

        gameBoard.hideVoidTiles = levelData.hideVoidTiles;
        // The board has to be built first, because FindHighlightedUnit reads the tile selector and
        // allUnits from it.
        gameBoard.SetupLevel(levelData.tileMap);
        SetHighlightedUnit(FindHighlightedUnit());
        CacheUnitSelectionOrder();

        uiController.UpdateUI();
        // Invoke calls the method by name after 0.2 seconds, so the string must keep matching a
        // method on UIController.
        uiController.Invoke("ShowPlayerTurnTransition", 0.2F);
	}

    /// <summary>
    /// Handles level file input.
    /// </summary>
    private LevelData ParseLevelFile(string levelFilename = null)
    {
        // A name that matches no resource sets levelFile to null, replacing any inspector asset,
        // and the TestLevel fallback below is then used.
        if (!string.IsNullOrEmpty(levelFilename)) {
            levelFile = Resources.Load<TextAsset>("Levels/" + levelFilename);
        }

        if (levelFile == null)
        {
            // If this resource is missing too, levelFile.text below throws a
            // NullReferenceException.
            levelFile = Resources.Load<TextAsset>("Levels/TestLevel");
        }

        var ld = new LevelData();
        // Splitting only on "\n" leaves a trailing "\r" on lines from CRLF files; the Trim calls
        // and int parsing below accept it as whitespace.
        var lines = new List<string>(levelFile.text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries));

        // Kept apart from LevelData because it can only become a percentage once the tile map has
        // been parsed.
        var victoryTiles = 0;

        // First line should include victory amounts, so this will
        // always be at the bottom of the list.
        for (var i = lines.Count - 1; i >= 0; i--)
        {
            // Walking backwards lets RemoveAt(i) drop a header line without shifting lines not yet
            // visited. Keys match case-insensitively, and a header line may appear anywhere in the
            // file.
            if (lines[i].ToLower().StartsWith("victorytiles="))
            {
                // int.Parse throws a FormatException on a malformed value, which aborts Start.
                victoryTiles = int.Parse(lines[i].ToLower().Replace("victorytiles=", string.Empty).Trim());

                lines.RemoveAt(i);
                continue;
            }

            if (lines[i].ToLower().StartsWith("victorypct="))
            {
                // InvariantCulture makes "0.6" parse as a decimal whatever the system locale's
                // separator is.
                ld.victoryPercentage = float.Parse(lines[i].ToLower().Replace("victorypct=", string.Empty).Trim(), System.Globalization.CultureInfo.InvariantCulture);

                lines.RemoveAt(i);
                continue;
            }
            if (lines[i].ToLower().StartsWith("turnheld="))
            {
                // The key is spelled "turnheld", singular, unlike the LevelData field it fills.
                ld.turnsHeld = int.Parse(lines[i].ToLower().Replace("turnheld=", string.Empty).Trim());

                lines.RemoveAt(i);
                continue;
            }

            if (lines[i].ToLower().StartsWith("hidevoidtiles="))
            {
                // Only the value 1 turns void tile hiding on; any other integer turns it off.
                ld.hideVoidTiles = int.Parse(lines[i].ToLower().Replace("hidevoidtiles=", string.Empty).Trim()) == 1;

                lines.RemoveAt(i);
                continue;
            }

            if (lines[i].ToLower().StartsWith("name="))
            {
                // Substring reads the original line, so the name keeps its casing while every
                // other key is read lowercased.
                ld.levelName = lines[i].Substring(5).Trim();

                lines.RemoveAt(i);
                continue;
            }

            // Whitespace-only lines, such as a lone "\r", are removed so they don't become empty
            // map rows.
            if (lines[i].Trim().Length == 0)
            {
                lines.RemoveAt(i);
            }
        }

        // A jagged array, so rows may have different lengths.
        ld.tileMap = new HexTileTypeEnum[lines.Count][];
        for (var i = 0; i < lines.Count; i++)
        {
            // Rows are flipped: with 3 map lines, the first line in the file becomes row 2 and the
            // last becomes row 0.
            var line = lines.Count - 1 - i;
            // RemoveEmptyEntries drops empty cells, so "1,,2" yields two tiles and the later
            // values shift left a column.
            var tiles = lines[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            ld.tileMap[line] = new HexTileTypeEnum[tiles.Length];

            for (var j = 0; j < tiles.Length; j++)
            {
                // A whitespace-only cell keeps the array default, enum value 0.
                if (tiles[j].Trim().Length == 0)
                {
                    continue;
                }
                
                var col = 0;
                // A failed parse leaves col at 0, so unreadable cells also become value 0; no
                // range check is made before the cast.
                int.TryParse(tiles[j], out col);

                ld.tileMap[line][j] = (HexTileTypeEnum)col;
            }
        }

        if (string.IsNullOrEmpty(ld.levelName))
        {
            // Falls back to the asset's name when the file has no name= line.
            ld.levelName = levelFile.name;
        }

        // Runs after the whole header loop, so victorytiles overrides victorypct wherever the two
        // appear; for example, 30 victory tiles out of 60 claimable gives 0.5.
        if (victoryTiles > 0 && ld.claimableTiles > 0)
        {
            ld.victoryPercentage = (float)victoryTiles / (float)ld.claimableTiles;
        }

        return ld;
    }

	/// <summary>
	/// The game's primary input loop.
	/// </summary>
	void Update ()
    {
        switch (this.gameState)
        {
            case GameStateEnum.Running:
                // PlayerTransition does nothing here, so no gameplay input is read while in that
                // state.
                switch (this.turnState)
                {
                    case TurnStateEnum.PlayerInput:
                        HandleGameplayInput();
                        break;

                    case TurnStateEnum.UnitMove:
                        // Called every frame while the unit travels, each call advancing it one
                        // step.
                        PerformMove();
                        break;

                    case TurnStateEnum.PlayerTransition:
                        break;
                }
                break;

            case GameStateEnum.Paused:
                // These use the parameterless InputHelper overloads, not the per-player ones used
                // during gameplay.
                if (InputHelper.GetSubmitButton())
                {
                    TogglePause(false);
                }
                else if (InputHelper.GetCancelButton())
                {
                    // Back to main menu
                    Application.LoadLevel(0);
                }

                // Also runs while paused, so the pausing player's Start button can resume.
                HandleStartButtonInput();
                break;

            case GameStateEnum.GameOver:
                // Either direction switches the game over button, so it only toggles between two
                // buttons.
                if (InputHelper.GetLeftDirection() ||
                    InputHelper.GetRightDirection())
                {
                    uiController.ToggleGameOverButton();
                }

                if (InputHelper.GetSubmitButton())
                {
                    uiController.FireGameOverButton();
                }
                break;
        }

        // F12 + right Ctrl to return to main menu
        if (Input.GetKeyDown(KeyCode.F12) &&
            Input.GetKey(KeyCode.RightControl))
        {
            // Checked after the state switch, so the shortcut works in every game state.
            Application.LoadLevel(0);
        }
	}

    /// <summary>
    /// Returns the current player's controller's D-Pad direction as a
    /// single direction.
    /// </summary>
    private Direction GetControllerDirection()
    {
        var player = (int)this.currentPlayer;
        
        // Checked in the order left, right, up, down, so only one direction is reported per frame
        // even when several are held.
        if (InputHelper.GetLeftDirection(player))
        {
            return Direction.Left;
        }
        else if (InputHelper.GetRightDirection(player))
        {
            return Direction.Right;
        }
        else if (InputHelper.GetUpDirection(player))
        {
            return Direction.Up;
        }
        else if (InputHelper.GetDownDirection(player))
        {
            return Direction.Down;
        }

        return Direction.None;
    }

    private void HandleGameplayInput()
    {
        // The raw pad direction is passed through the board's camera-based conversion before any
        // selection uses it.
        var ctrlrDir = gameBoard.CameraBasedDirection(GetControllerDirection());

        if (ctrlrDir != Direction.None)
        {
            if (moveState == PlayerMoveStateEnum.UnitSelection)
            {
                // Directions drive a different selection in each move state, but both refresh the
                // tooltip and play the same clip.
                SelectUnitByDirection(ctrlrDir);
                uiController.UpdateUnitTooltip();

                SoundManager.instance.PlaySingle(sndUnitTileSelectionClip);
            }
            else
            {
                SelectTileByDirection(ctrlrDir);
                uiController.UpdateUnitTooltip();

                SoundManager.instance.PlaySingle(sndUnitTileSelectionClip);
            }
        }

        // Clear selected unit
        if (InputHelper.GetCancelButton((int)currentPlayer) &&
            moveState == PlayerMoveStateEnum.PickDestination)
        {
            // Cancel only has an effect once a unit has been selected.
            CancelSelectedUnit();
        }

        if (InputHelper.GetSubmitButton((int)currentPlayer))
        {
            if (moveState == PlayerMoveStateEnum.UnitSelection)
            {
                // highlightedUnit is null after each move; this retries with whatever unit lies
                // under the selector, and ignores the press if there is none.
                if (highlightedUnit == null)
                {
                    SetHighlightedUnit(FindHighlightedUnit());

                    if (highlightedUnit == null)
                    {
                        return;
                    }
                }

                gameBoard.SelectUnit(highlightedUnit);
                SoundManager.instance.PlaySingle(sndUnitTileSelectionConfirmedClip);

                // The state changes before SelectTileByDirection, which moves the selector off the
                // unit onto a reachable node biased toward the board centre.
                moveState = PlayerMoveStateEnum.PickDestination;

                SelectTileByDirection(Direction.None);
            }
            else if (moveState == PlayerMoveStateEnum.PickDestination)
            {
                // In PlayerInput this starts the move and sets turnState to UnitMove, so Update
                // continues it on later frames.
                PerformMove();
            }

            uiController.UpdateUnitTooltip();
        }

        HandleStartButtonInput();
    }

    /// <summary>
    /// Cancel the currently selected unit and return to the
    /// unit selection state.
    /// </summary>
    void CancelSelectedUnit()
    {
        moveState = PlayerMoveStateEnum.UnitSelection;
        gameBoard.ClearSelectedUnit();
        gameBoard.MoveTileSelectorTo(highlightedUnit.position);
        gameBoard.ClearLine();
        
        uiController.UpdateUnitTooltip();
    }

    /// <summary>
    /// Despite the name, this little function handles gameplay pausing.
    /// </summary>
    void HandleStartButtonInput()
    {
        // Controller 1 is checked before controller 2, so if both press Start in the same frame
        // Player1 is treated as the pauser.
        bool start = false;
        var playerNum = PlayerEnum.Player1;

        if (XboxCtrlrInput.XCI.GetButtonDown(XboxCtrlrInput.XboxButton.Start, 1))
        {
            start = true;
            playerNum = PlayerEnum.Player1;
        }
        else if (XboxCtrlrInput.XCI.GetButtonDown(XboxCtrlrInput.XboxButton.Start, 2))
        {
            start = true;
            playerNum = PlayerEnum.Player2;
        }
        // Use ESC for testing purposes
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            start = true;
            // Escape is credited to the current player, so only they can unpause with it.
            playerNum = this.currentPlayer;
        }

        if (start)
        {
            if (this.gameState == GameStateEnum.Paused)
            {
                // Start presses from the other player are ignored while paused.
                if (playerNum == pausingPlayer)
                {
                    TogglePause(false);
                }
            }
            else if (this.gameState == GameStateEnum.Running)
            {
                pausingPlayer = playerNum;
                TogglePause(true);
            }
        }
    }

    /// <summary>
    /// Finds the first unit the player controls or returns null.
    /// </summary>
    private GameUnit FindHighlightedUnit()
    {
        // Returns the first of the current player's units, in allUnits order, whose position
        // exactly equals the tile selector.
        var pos = gameBoard.tileSelectorHex.offsetPosition;

        foreach (GameUnit unit in gameBoard.allUnits)
        {
            if (unit.owner != this.currentPlayer)
            {
                continue;
            }

            if (unit.position == pos)
            {
                return unit;
            }
        }

        return null;
    }

    /// <summary>
    /// Moves the highlighted tile up, down, left or right.
    /// Hilarity, of course, ensues.
    /// </summary>
    private void SelectTileByDirection(Direction ctrlrDir, bool force = false)
    {
        var pos = gameBoard.tileSelectorHex.offsetPosition;
        Node newPos = null;
        float distance = float.PositiveInfinity;

        var center = gameBoard.GetCenterNode();

        // With no direction, it heads toward the board centre, checking x first and then y; for
        // example, the selector at x=2 with centre x=4 picks Right, so only nodes with x > 2
        // qualify. At the centre it picks the nearest node in any direction.
        if (ctrlrDir == Direction.None && force == false)
        {
            if (pos.x < center.x)
            {
                ctrlrDir = Direction.Right;
            }
            else if (pos.x > center.x)
            {
                ctrlrDir = Direction.Left;
            }
            else if (pos.y < center.y)
            {
                ctrlrDir = Direction.Up;
            }
            else if (pos.y > center.y)
            {
                ctrlrDir = Direction.Down;
            }
            else
            {
                ctrlrDir = Direction.None;
            }
        }

        // Keeps the nearest node strictly on the chosen side of the selector, skipping the
        // selector's own node; the strict < keeps the first node found on a tie.
        foreach (Node node in gameBoard.selectedUnitMovementGraph)
        {
            if (pos.x == node.x && pos.y == node.y)
            {
                continue;
            }

            if (ctrlrDir == Direction.None)
            {
                if (node.DistanceTo(pos) < distance)
                {
                    newPos = node;
                    distance = node.DistanceTo(pos);
                }
            }
            else if (ctrlrDir == Direction.Up)
            {
                if (node.y > pos.y && node.DistanceTo(pos) < distance)
                {
                    newPos = node;
                    distance = node.DistanceTo(pos);
                }
            }
            else if (ctrlrDir == Direction.Down)
            {
                if (node.y < pos.y && node.DistanceTo(pos) < distance)
                {
                    newPos = node;
                    distance = node.DistanceTo(pos);
                }
            }
            else if (ctrlrDir == Direction.Left)
            {
                if (node.x < pos.x && node.DistanceTo(pos) < distance)
                {
                    newPos = node;
                    distance = node.DistanceTo(pos);
                }
            }
            else if (ctrlrDir == Direction.Right)
            {
                if (node.x > pos.x && node.DistanceTo(pos) < distance)
                {
                    newPos = node;
                    distance = node.DistanceTo(pos);
                }
            }
        }

        if (newPos != null)
        {
            var destination = new Vector2(newPos.x, newPos.y);

            gameBoard.MoveTileSelectorTo(destination);
            // Draws the path preview from the selected unit's position to the chosen tile.
            gameBoard.DrawLine(gameBoard.selectedUnit.GetComponent<GameUnit>().position, destination);
        }
        else
        {
            // An empty movement graph means the unit can't move: it is flagged, left out of the
            // rebuilt cycle list, deselected, and the highlight moves to the unit at
            // currentUnitIndex.
            if (this.gameBoard.selectedUnitMovementGraph == null ||
                this.gameBoard.selectedUnitMovementGraph.Count == 0)
            {
                // Unit is blocked
                gameBoard.selectedUnit.GetComponent<GameUnit>().isBlocked = true;

                CacheUnitSelectionOrder();
                CancelSelectedUnit();

                SelectUnitByDirection(Direction.None);

                Debug.Log("Unit is blocked");
            }
            else if (newPos == null && !force)
            {
                SelectTileByDirection(Direction.None, true);
            }
        }
    }

    /// <summary>
    /// Highlights the next unit either in list or at the end of it.
    /// </summary>
    private void SelectUnitByDirection(Direction ctrlrDir)
    {
        if (ctrlrDir != Direction.None)
        {
            // Up or Left moves forward and Down or Right moves back, clamped without wrapping;
            // with 5 units, index 4 stays at 4 on Up.
            currentUnitIndex += (ctrlrDir == Direction.Up || ctrlrDir == Direction.Left) ? 1 : -1;
            currentUnitIndex = Mathf.Clamp(currentUnitIndex, 0, playerUnits.Count - 1);
        }

        // An empty list clears the highlight.
        SetHighlightedUnit(playerUnits.Count > 0 ? playerUnits[currentUnitIndex] : null);
    }

    /// <summary>
    /// Sets the "highlighted" unit, either when the input changed it
    /// or from an external source.
    /// </summary>
    void SetHighlightedUnit(GameUnit unit)
    {
        // A null unit clears the highlight without moving the selector or updating the tooltip.
        highlightedUnit = unit;

        if (highlightedUnit == null)
        {
            return;
        }

        gameBoard.MoveTileSelectorTo(unit.position);

        uiController.UpdateUnitTooltip();
    }

    /// <summary>
    /// Shows / hides the pause overlay, and in turn, locks gameplay
    /// controls.
    /// </summary>
    void TogglePause(bool pause)
    {
        gameState = pause ? GameStateEnum.Paused : GameStateEnum.Running;
        // The pause flag and overlay are always set together here, so Update's Paused branch and
        // the visible screen stay in step.
        uiController.ShowPauseScreen(gameState == GameStateEnum.Paused);
    }

    /// <summary>
    /// When the user's turn ends, this runs through their units' moves
    /// to figure out who won each.
    /// </summary>
    void EndTurn()
    {
        // Reset first so the next player starts in the input state even though EndTurn runs from
        // inside PerformMove.
        turnState = TurnStateEnum.PlayerInput;

        // Runs before the player switch, so both counters are updated at every turn end; it may
        // set GameOver.
        CheckVictoryCondition();

        currentPlayer = inactivePlayer;
        movesRemaining = movesPerTurn;

        // Only the incoming player's hasMovedThisTurn flags are cleared; the outgoing player's
        // stay set, which is harmless because the cache filters by owner.
        if (currentPlayer == PlayerEnum.Player1)
        {
            SetHighlightedUnit(gameBoard.playerOneCenterUnit);

            // Reset unit move status
            foreach (GameUnit unit in gameBoard.allUnits)
            {
                if (unit.owner != PlayerEnum.Player1)
                {
                    continue;
                }

                unit.hasMovedThisTurn = false;
            }
        }
        else
        {
            SetHighlightedUnit(gameBoard.playerTwoCenterUnit);

            // Reset unit move status
            foreach (GameUnit unit in gameBoard.allUnits)
            {
                if (unit.owner != PlayerEnum.Player2)
                {
                    continue;
                }

                unit.hasMovedThisTurn = false;
            }
        }

        // Must follow the player switch and flag reset, or the list would hold the previous
        // player's units or leave out units that can move again.
        CacheUnitSelectionOrder();

        if (currentPlayer == PlayerEnum.Player1)
        {
            turn++;
        }

        uiController.UpdateUI();

        // if game over, don't show transition
        if (gameState != GameStateEnum.GameOver)
        {
            // EndGame may have set GameOver in CheckVictoryCondition above, in which case the game
            // over screen stays up instead.
            uiController.ShowPlayerTurnTransition(currentPlayer);
        }
    }

    /// <summary>
    /// Is the player close to winning?
    /// </summary>
    public bool IsNearVictory(PlayerEnum player)
    {
        // True when the player held the threshold at the last turn end, even if more turns are
        // still needed.
        if (player == PlayerEnum.Player1)
        {
            if (player1VictoryTurns > 0)
            {
                return true;
            }
        }
        else if (player == PlayerEnum.Player2)
        {
            if (player2VictoryTurns > 0)
            {
                return true;
            }
        }

        return false;
    }

    void CheckVictoryCondition()
    {
        // Uses >=, so a claim exactly equal to victoryAmount counts; with 0.5 and 1 required, the
        // counter goes 1 then 2 at consecutive turn ends, and 2 > 1 wins.
        if (gameBoard.playerClaimedPct(PlayerEnum.Player1) >= victoryAmount)
        {
            player1VictoryTurns++;
        }
        else
        {
            player1VictoryTurns = 0;
        }

        if (gameBoard.playerClaimedPct(PlayerEnum.Player2) >= victoryAmount)
        {
            player2VictoryTurns++;
        }
        else
        {
            player2VictoryTurns = 0;
        }


        // Both exceeding in the same check is a tie, checked before either single winner.
        if (player1VictoryTurns > victoryTurnsRequired &&
            player2VictoryTurns > victoryTurnsRequired)
        {
            EndGame(EndGameResult.Tie);
        }
        else if (player1VictoryTurns > victoryTurnsRequired)
        {
            EndGame(EndGameResult.Player1);
        }
        else if (player2VictoryTurns > victoryTurnsRequired)
        {
            EndGame(EndGameResult.Player2);
        }
    }

    /// <summary>
    /// Caches the order of units.
    /// </summary>
	void CacheUnitSelectionOrder()
    {
        // Insertion sort: each unit goes before the first entry with a larger y, or the same y and
        // a smaller x. That orders by y ascending, then x descending; units at (1,0), (3,0) and
        // (2,1) end up as (3,0), (1,0), (2,1).
        playerUnits = new List<GameUnit>();

        // Sort all the player's units back to front
        foreach (GameUnit unit in gameBoard.allUnits)
        {
            if (unit.owner != currentPlayer)
            {
                continue;
            }

            // Don't show units that have moved
            if (unit.hasMovedThisTurn || unit.isBlocked)
            {
                continue;
            }

            var found = false;

            for (int i = 0; i < playerUnits.Count; i++)
            {
                if (playerUnits[i].position.y > unit.position.y ||
                    (playerUnits[i].position.y == unit.position.y &&
                    playerUnits[i].position.x < unit.position.x))
                {
                    playerUnits.Insert(i, unit);

                    found = true;

                    break;
                }
            }

            // insert index is at the end of the list, no other units found
            if (!found)
            {
                playerUnits.Add(unit);
            }
        }

        // Set to start on the "center" unit
        currentUnitIndex = 2;

        // If the center point is out of units, set to the first member 
        if (currentUnitIndex >= playerUnits.Count)
        {
            // With fewer than three eligible units, selection starts at the first one; an empty
            // list leaves 0, which SelectUnitByDirection guards against.
            currentUnitIndex = 0;
        }
    }

    void EndGame(EndGameResult result)
    {
        SoundManager.instance.PlaySingle(sndGameOverClip);

        // Setting GameOver sends Update to the game over input branch from the next frame.
        this.gameState = GameStateEnum.GameOver;
        uiController.ShowGameOverScreen(result);
    }
    
	/// <summary>
    /// Continues the current player's frame of their move. When it 
    /// processes the destination (turnState), it'll attempt to claim
    /// tiles as it goes.
    /// </summary>
    void PerformMove()
    {
        if (turnState == TurnStateEnum.PlayerInput)
        {
            SoundManager.instance.PlaySingle(sndUnitTileSelectionConfirmedClip);

            turnState = TurnStateEnum.UnitMove;

            // Set the selected unit's destination
            gameBoard.SetSelectedUnitDestination(gameBoard.tileSelectorHex.offsetPosition);
            // The first step is taken on the same frame the move begins.
            gameBoard.MoveSelectedUnitToDestination();            
        }
        else if (turnState == TurnStateEnum.UnitMove)
        {
            // Until arrival, each frame advances the unit another step; nothing else happens until
            // then.
            if (!gameBoard.IsSelectedUnitAtDestination())
            {
                gameBoard.MoveSelectedUnitToDestination();
            }
            else
            {
                // The arrival branch places the unit on the selector's tile before clearing the
                // path line.
                gameBoard.MoveSelectedUnitTo(gameBoard.tileSelectorHex.offsetPosition);

                gameBoard.ClearLine();

                // Combat resolves before the mover is flagged or deselected, using the destination
                // tile.
                ResolveCombatAt(gameBoard.tileSelectorHex.offsetPosition);

                // Next move
                movesRemaining--;

                moveState = PlayerMoveStateEnum.UnitSelection;
                // Flagging the mover removes it from the rebuilt selection list below.
                gameBoard.selectedUnit.GetComponent<GameUnit>().hasMovedThisTurn = true;
                gameBoard.ClearSelectedUnit();

                highlightedUnit = null;

                uiController.UpdateUI();

                // Cleanup blocked
                foreach (GameUnit unit in gameBoard.allUnits)
                {
                    // Blocked flags are cleared after every move, since a unit that just moved may
                    // have unblocked others.
                    unit.isBlocked = false;
                }

                CacheUnitSelectionOrder();

                // highlightedUnit is null at this point, so this picks the unit at
                // currentUnitIndex from the fresh list.
                SelectUnitByDirection(Direction.None);

                // EndTurn at zero, otherwise back to input for the next move of the same turn.
                if (movesRemaining == 0)
                {
                    EndTurn();
                }
                else
                {
                    turnState = TurnStateEnum.PlayerInput;
                }
            }
        }
    }

    void ResolveCombatAt(Vector2 pos)
    {
        // Every enemy unit standing on the destination is defeated and respawned; the current
        // player's own units are skipped.
        foreach (GameUnit unit in gameBoard.allUnits)
        {
            // Don't resolve combat with your own unit
            if (unit.owner == currentPlayer)
            {
                continue;
            }

            if (unit.position == pos)
            {
                SoundManager.instance.PlaySingle(sndCombatResolutionClip);
                
                // Claim tiles
                if (unit.lastClaimedNodes != null)
                {
                    // The defeated unit's last claimed tiles are claimed again, except tiles still
                    // occupied by some unit other than the combat tile itself.
                    foreach (Node node in unit.lastClaimedNodes)
                    {
                        // Don't claim if any other tiles
                        if (gameBoard.TileOccupiedBy(node.x, node.y) > 0)
                        {
                            if (node.ToVector2() != pos)
                            {
                                continue;
                            }
                        }

                        gameBoard.ClaimTile(node);
                    }

                    // Clear so these don't get claimed again by anyone 
                    // else accidentally squishing into this space later
                    unit.lastClaimedNodes = null;
                }

                // The first effect plays at the unit's position before respawnUnit; the second
                // reads the position again afterwards, so it appears wherever that call leaves the
                // unit.
                PlayParticleEffect(
                        this.currentPlayer == PlayerEnum.Player1 ? this.vfxPlayerOneCombatResolution : this.vfxPlayerTwoCombatResolution,
                        unit.transform.position + (Vector3.up * 1.0F)
                    );

                gameBoard.respawnUnit(unit);

                PlayParticleEffect(
                        this.currentPlayer == PlayerEnum.Player1 ? this.vfxPlayerOneRespawn : this.vfxPlayerTwoRespawn,
                        unit.transform.position + (Vector3.up * 1.0F)
                    );
            }
        }
    }

    private void PlayParticleEffect(GameObject vfx, Vector3 position)
    {
        PlayParticleEffect(vfx, position, Quaternion.identity);
    }

    private void PlayParticleEffect(GameObject vfx, Vector3 position, Quaternion rotation)
    {
        // A missing prefab is skipped silently; instantiated effects are not destroyed here.
        if (vfx == null)
        {
            return;
        }

        Instantiate(vfx, position, rotation);
    }
}
