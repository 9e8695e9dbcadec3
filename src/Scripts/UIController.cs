/*
 * Shows the match state to the players. UpdateUI reads turn, move, tile-claim and near-victory
 * data from gameManager and writes it into the side bars, the victory text, the unit tooltip and
 * the game-over stats. OnGUI draws a bar showing each player's share of claimed land.
 * ShowGameOverScreen and the two game-over button methods run the end screen, where code toggles
 * and fires a single selected button. ShowPlayerTurnTransition starts a banner animation that
 * Update advances each frame, and the two share currPlayerTransition, its state and the hold
 * timer. Start hides the game-over canvas and both banners, so they appear only when these methods
 * turn them on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {

  public GameManager gameManager;

  public GameObject uiGameOverPanel;
  public Canvas uiGameOverCanvas;
  public Text uiGameOverWinnerText;
  public Image uiGameOverPlayerOneBGPanel;
  public Image uiGameOverPlayerTwoBGPanel;
  public Text uiGameOverPlayerOneTilesClaimedText;
  public Text uiGameOverPlayerTwoTilesClaimedText;
  public Image uiGameOverStatsBoxPanel;
  public Image uiGameOverHeaderBoxPanel;

  public Button uiGameOverNewGameBtn;
  public Button uiGameOverMainMenuBtn;
  public Button uiGameOverSelectedBtn;

  public Text uiPlayerOneNameText;
  public Text uiPlayerTwoNameText;
  public Text uiPlayerOneActionPoints;
  public Text uiPlayerTwoActionPoints;
  public Text uiPlayerOneTurnCount;
  public Text uiPlayerTwoTurnCount;
  public Text uiPlayerOneTilesClaimedText;
  public Text uiPlayerTwoTilesClaimedText;
  public Image uiPlayerOneSideBarPanel;
  public Image uiPlayerTwoSideBarPanel;

  public Text uiVictoryControlAmountText;
  public Text uiLevelNameText;
  public Image uiPlayerOneUnoIndicator;
  public Text uiPlayerOneUnoHoldText;
  public Image uiPlayerTwoUnoIndicator;
  public Text uiPlayerTwoUnoHoldText;

  public GameObject uiPlayerOneUnitInfoPane;
  public Text uiPlayerOneUnitInfoName;
  public Text uiPlayerOneUnitInfoType;
  public Text uiPlayerOneUnitInfoRange;
  public Text uiPlayerOneUnitInfoClaim;

  public GameObject uiPlayerTwoUnitInfoPane;
  public Text uiPlayerTwoUnitInfoName;
  public Text uiPlayerTwoUnitInfoType;
  public Text uiPlayerTwoUnitInfoRange;
  public Text uiPlayerTwoUnitInfoClaim;

  public GameObject uiPauseScreen;

  /// <summary>
  /// Player one's colour for the side bar, text and land bar; playerTwoColor does the same for
  /// player two, and inactivePlayerColor greys the side bar of whoever is not moving.
  /// </summary>
  public Color playerOneColor = new Color(0.949f, 0.396f, 0.133f);
  public Color playerTwoColor = new Color(0.0f, 0.682f, 0.937f);
  public Color inactivePlayerColor = Color.gray;

  /// <summary>
  /// The land-control bar's size and offset are in reference units that OnGUI scales to the current
  /// screen size.
  /// </summary>
  public Texture landControlBarTexture;
  public Color landControlBarEmptyColor = Color.gray;
  public float landControlBarWidth = 200;
  public float landControlBarHeight = 40;
  public float landControlBarOffsetY = 15;

  /// <summary>
  /// TurnTransitionSpeed is the per-second lerp factor for scaling the banner;
  /// TurnTransitionHoldTime is how many seconds the banner stays at full size.
  /// </summary>
  public float TurnTransitionSpeed = 20;
  public float TurnTransitionHoldTime = 0.5f;
  /// <summary>
  /// Countdown for the Hold phase; each ShowPlayerTurnTransition resets it to
  /// TurnTransitionHoldTime before Update reads it.
  /// </summary>
  private float transitionHold = 1;

  public GameObject uiPlayerOneTurnTransition;
  public GameObject uiPlayerTwoTurnTransition;

  /// <summary>
  /// The banner being animated; it is null when no transition is running, and then Update does
  /// nothing.
  /// </summary>
  private GameObject currPlayerTransition;
  private TurnTransitionState currPlayerTransitionState;

  // Use this for initialization
  public void Start () {
    uiGameOverCanvas.gameObject.SetActive (false);
    uiPlayerOneTurnTransition.SetActive (false);
    uiPlayerTwoTurnTransition.SetActive (false);
	}
	
  /// <summary>
  /// Refreshes every HUD value from gameManager; call it after anything that changes the turn, the
  /// moves or the claimed tiles, because only OnGUI and the banner animation redraw by themselves.
  /// </summary>
  public void UpdateUI () {
    uiLevelNameText.text = "Level: " + gameManager.levelData.levelName;

    // Tiles needed to win, rounded down: with 50 claimable tiles and victoryAmount 0.6 the target
    // is 30. Neutral tiles are the ones neither player holds, e.g. 50 - 12 - 8 = 30.
    int victoryTargetTileCount = Mathf.FloorToInt (gameManager.gameBoard.claimableTileCount * gameManager.victoryAmount);
    int neutralTileCount = gameManager.gameBoard.claimableTileCount - (gameManager.gameBoard.claimedTileCounts [PlayerEnum.Player1] + gameManager.gameBoard.claimedTileCounts [PlayerEnum.Player2]);

    // Only the active player's turn counter is written, so the other side keeps showing its last
    // value; the inactive side's action points are forced to 0.
    if (gameManager.currentPlayer == PlayerEnum.Player1) {
      uiPlayerOneTurnCount.text = gameManager.turn.ToString ();
      uiPlayerOneActionPoints.text = gameManager.movesRemaining.ToString ();
      uiPlayerTwoActionPoints.text = "0";

      uiPlayerOneSideBarPanel.color = playerOneColor;
      uiPlayerTwoSideBarPanel.color = inactivePlayerColor;
    } else {
      uiPlayerTwoTurnCount.text = gameManager.turn.ToString ();
      uiPlayerTwoActionPoints.text = gameManager.movesRemaining.ToString ();
      uiPlayerOneActionPoints.text = "0";

      uiPlayerTwoSideBarPanel.color = playerTwoColor;
      uiPlayerOneSideBarPanel.color = inactivePlayerColor;
    }

    uiPlayerOneNameText.text = "Player 1";
    uiPlayerTwoNameText.text = "Player 2";

    uiPlayerOneTilesClaimedText.text = gameManager.gameBoard.claimedTileCounts [PlayerEnum.Player1] + "/" + victoryTargetTileCount;
    uiPlayerTwoTilesClaimedText.text = gameManager.gameBoard.claimedTileCounts [PlayerEnum.Player2] + "/" + victoryTargetTileCount;
    // Rich-text Color tags colour the target count and the neutral count inside one string.
    uiVictoryControlAmountText.text = "Control     <Color=\"lime\">" + victoryTargetTileCount + "</Color>  tiles  to  win\n<Color=\"yellow\">" + neutralTileCount + "</Color>  unclaimed  tiles  left!";

    // UNO Indicators
    uiPlayerOneUnoIndicator.gameObject.SetActive (gameManager.IsNearVictory (PlayerEnum.Player1));
    // The indicator and its hold text both follow IsNearVictory for their player, so they appear
    // and vanish together.
    uiPlayerOneUnoHoldText.gameObject.SetActive (gameManager.IsNearVictory (PlayerEnum.Player1));
    uiPlayerTwoUnoIndicator.gameObject.SetActive (gameManager.IsNearVictory (PlayerEnum.Player2));
    uiPlayerTwoUnoHoldText.gameObject.SetActive (gameManager.IsNearVictory (PlayerEnum.Player2));

    // Game Over Text
    uiGameOverPlayerOneTilesClaimedText.text = string.Format("<Color=\"white\">Territory:</color>  {0}/{1}", gameManager.gameBoard.claimedTileCounts[PlayerEnum.Player1], gameManager.gameBoard.claimableTileCount);
    uiGameOverPlayerOneTilesClaimedText.color = playerOneColor;
    uiGameOverPlayerTwoTilesClaimedText.text = string.Format("<Color=\"white\">Territory:</color>  {0}/{1}", gameManager.gameBoard.claimedTileCounts[PlayerEnum.Player2], gameManager.gameBoard.claimableTileCount);
    uiGameOverPlayerTwoTilesClaimedText.color = playerTwoColor;

    UpdateUnitTooltip ();
  }

  /// <summary>
  /// Shows the unit info pane only on the current player's side, and only while a unit is
  /// highlighted during unit selection; in any other state both panes are hidden. The range field
  /// shows the unit's moveRadius.
  /// </summary>
  public void UpdateUnitTooltip() {
    if (gameManager.moveState == PlayerMoveStateEnum.UnitSelection && gameManager.highlightedUnit != null) {
      if (gameManager.currentPlayer == PlayerEnum.Player1) {
        uiPlayerOneUnitInfoPane.SetActive (true);
        uiPlayerTwoUnitInfoPane.SetActive (false);

        uiPlayerOneUnitInfoName.text = gameManager.highlightedUnit.unitName;
        uiPlayerOneUnitInfoRange.text = gameManager.highlightedUnit.moveRadius.ToString();
        uiPlayerOneUnitInfoClaim.text = gameManager.highlightedUnit.unitClaim;
        uiPlayerOneUnitInfoType.text = gameManager.highlightedUnit.unitDescription;
      } else {
        uiPlayerOneUnitInfoPane.SetActive (false);
        uiPlayerTwoUnitInfoPane.SetActive (true);

        uiPlayerTwoUnitInfoName.text = gameManager.highlightedUnit.unitName;
        uiPlayerTwoUnitInfoRange.text = gameManager.highlightedUnit.moveRadius.ToString();
        uiPlayerTwoUnitInfoClaim.text = gameManager.highlightedUnit.unitClaim;
        uiPlayerTwoUnitInfoType.text = gameManager.highlightedUnit.unitDescription;
      }
    } else {
      uiPlayerOneUnitInfoPane.SetActive (false);
      uiPlayerTwoUnitInfoPane.SetActive (false);
    }
  }

  /// <summary>
  /// Immediate-mode drawing of the land-control bar, skipped once the game is over. Player one
  /// fills from the left edge and player two from the right, and the empty colour shows in between.
  /// </summary>
  void OnGUI() {
    if (gameManager.gameState == GameStateEnum.GameOver) {
      return;
    }

    float player1Pct = gameManager.gameBoard.playerClaimedPct(PlayerEnum.Player1);
    float player2Pct = gameManager.gameBoard.playerClaimedPct(PlayerEnum.Player2);

    // Calculate the pixel width and height of the control bar and offsets
    float barWidth = landControlBarWidth / 641f * Screen.width;
    float barHeight = landControlBarHeight / 401f * Screen.height;
    float barOffsetY = landControlBarOffsetY / 401f * Screen.height;

    // Create a new Rect Group that covers the whole bar - this lets us use the matching inner group for the player extents
    Color oldColor = GUI.color;
    GUI.color = landControlBarEmptyColor;
    // The outer group centres the bar horizontally and lifts it barOffsetY above the bottom edge;
    // the inner group rects are relative to this group.
    GUI.BeginGroup( new Rect( (Screen.width - barWidth) / 2, Screen.height - barHeight - barOffsetY, barWidth, barHeight ) );
      GUI.Box (new Rect (0, 0, barWidth, barHeight), landControlBarTexture, GUIStyle.none);

      GUI.color = playerOneColor;
      // Each inner group clips a full-width copy of the texture to the player's fraction, so the
      // texture is cut off rather than squashed. Clamp01 keeps the fill within the bar. At 0.25 on
      // a 400-pixel bar, 100 pixels show.
      GUI.BeginGroup(new Rect(0, 0, barWidth * Mathf.Clamp01(player1Pct), barHeight));
        GUI.Box (new Rect (0, 0, barWidth, barHeight), landControlBarTexture, GUIStyle.none);
      GUI.EndGroup ();

      float player2Width = barWidth * Mathf.Clamp01(player2Pct);
      GUI.color = playerTwoColor;
      // Player two's group is anchored at the right end: at 0.4 on a 400-pixel bar it starts at x
      // = 240 and is 160 pixels wide.
      GUI.BeginGroup(new Rect(barWidth - player2Width, 0, player2Width, barHeight));
        GUI.Box (new Rect (0, 0, barWidth, barHeight), landControlBarTexture, GUIStyle.none);
      GUI.EndGroup ();
    GUI.EndGroup();

    // Restores the tint so later OnGUI drawing is not coloured with the last player colour.
    GUI.color = oldColor;
  }

  /// <summary>
  /// Flips the selection between the two game-over buttons; if the current selection is neither of
  /// them, the main menu button is selected.
  /// </summary>
  public void ToggleGameOverButton() {
    uiGameOverSelectedBtn = uiGameOverSelectedBtn == uiGameOverMainMenuBtn ? uiGameOverNewGameBtn : uiGameOverMainMenuBtn;
    uiGameOverSelectedBtn.Select ();
  }

  /// <summary>
  /// Runs the selected button's click handlers directly, so uiGameOverSelectedBtn must be set
  /// first, as ShowGameOverScreen does.
  /// </summary>
  public void FireGameOverButton() {
    uiGameOverSelectedBtn.onClick.Invoke ();
  }

  public void ShowGameOverScreen(EndGameResult result) {
    // Opens the end screen with New Game preselected, then styles it for the result.
    uiGameOverSelectedBtn = uiGameOverNewGameBtn;
    uiGameOverCanvas.gameObject.SetActive (true);
    uiGameOverSelectedBtn.Select ();

    switch(result) {
      case EndGameResult.Player1:
      case EndGameResult.Player2:
        Color winnerColor = result == EndGameResult.Player1 ? playerOneColor : playerTwoColor;
        // Formatting the enum prints its member name, so the text reads Player1 or Player2.
        uiGameOverWinnerText.text = string.Format("<Color=\"white\">{0}</Color> wins!", result);
        uiGameOverWinnerText.color = winnerColor;

        uiGameOverStatsBoxPanel.color = winnerColor;
        uiGameOverHeaderBoxPanel.color = winnerColor;

        uiGameOverPlayerOneBGPanel.gameObject.SetActive(result == EndGameResult.Player1);
        uiGameOverPlayerTwoBGPanel.gameObject.SetActive(result == EndGameResult.Player2);

        break;
      // A tie shows both background panels and leaves the winner text colour and the stats and
      // header colours as they were.
      case EndGameResult.Tie:
        uiGameOverWinnerText.text = "It's a tie!";
        uiGameOverPlayerOneBGPanel.gameObject.SetActive(true);
        uiGameOverPlayerTwoBGPanel.gameObject.SetActive(true);
        break;
    }

  }

  public void ShowPlayerTurnTransition() {
    ShowPlayerTurnTransition (gameManager.currentPlayer);
  }

  /// <summary>
  /// Plays one sound and starts the banner for the given player; the parameterless overload passes
  /// the current player. Both banners are hidden first, so a call during a running animation
  /// restarts it with only one banner visible.
  /// </summary>
  public void ShowPlayerTurnTransition(PlayerEnum player) {
    // The near-victory sound depends on gameManager.inactivePlayer, not on the player whose banner
    // is shown.
    if (gameManager.IsNearVictory (gameManager.inactivePlayer)) {
      SoundManager.instance.PlaySingle (gameManager.sndUnoIndicatorClip);
    }
    else {
      SoundManager.instance.PlaySingle (gameManager.sndEndTurnClip);
    }
    uiPlayerOneTurnTransition.SetActive (false);
    uiPlayerTwoTurnTransition.SetActive (false);

    currPlayerTransition = player == PlayerEnum.Player1 ? uiPlayerOneTurnTransition : uiPlayerTwoTurnTransition;
    currPlayerTransitionState = TurnTransitionState.ZoomIn;
    // Scale starts at zero so the ZoomIn phase grows the banner from nothing.
    currPlayerTransition.GetComponent<RectTransform> ().localScale = Vector3.zero;

    transitionHold = TurnTransitionHoldTime;

    currPlayerTransition.SetActive(true);
  }

  public void ShowPauseScreen(bool show) {
    uiPauseScreen.SetActive (show);
  }

  /// <summary>
  /// Advances the banner animation by one frame. Each lerp covers TurnTransitionSpeed * deltaTime
  /// of the remaining distance, e.g. 20 * 1/60 ≈ 0.33 per frame at 60 fps, so the scale moves fast
  /// at first and then slows as it nears its target.
  /// </summary>
  void Update() {
    if (currPlayerTransition != null) {
      if (currPlayerTransitionState == TurnTransitionState.ZoomIn) {
        currPlayerTransition.GetComponent<RectTransform> ().localScale = Vector3.Lerp (currPlayerTransition.GetComponent<RectTransform> ().localScale, new Vector3 (0.5f, 0.5f, 0.5f), (TurnTransitionSpeed * Time.deltaTime));
        // Unity's Vector3 equality is approximate, so this succeeds once the scale is within a
        // tiny distance of 0.5; a lerp factor of 1 or more lands exactly, because Lerp clamps t.
        if (currPlayerTransition.GetComponent<RectTransform> ().localScale == new Vector3 (0.5f, 0.5f, 0.5f)) {
          currPlayerTransitionState = TurnTransitionState.Hold;
        }
      } else if (currPlayerTransitionState == TurnTransitionState.ZoomOut) {
        currPlayerTransition.GetComponent<RectTransform> ().localScale = Vector3.Lerp (currPlayerTransition.GetComponent<RectTransform> ().localScale, Vector3.zero, (TurnTransitionSpeed * Time.deltaTime));
        if (currPlayerTransition.GetComponent<RectTransform> ().localScale == Vector3.zero) {
          currPlayerTransition.SetActive (false);
          // Clearing the reference ends the animation, and Update skips all work until the next
          // transition starts.
          currPlayerTransition = null;
        }
      } else if (currPlayerTransitionState == TurnTransitionState.Hold) {
        // Counts down in scaled game time; with TurnTransitionHoldTime 0.5 the banner holds for
        // about half a second.
        transitionHold -= Time.deltaTime;

        if (transitionHold <= 0) {
          currPlayerTransitionState = TurnTransitionState.ZoomOut;
        }
      }
    }
  }
}
