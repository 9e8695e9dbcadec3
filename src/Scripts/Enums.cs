// CORE ENUMS
public enum GameStateEnum  { Running, Paused, GameOver }
public enum TurnStateEnum  { PlayerInput, UnitMove, PlayerTransition }
/// <summary>
/// UIController steps through these in order: ZoomIn grows the turn banner, Hold waits on a timer,
/// ZoomOut shrinks and hides it.
/// </summary>
public enum TurnTransitionState { ZoomIn, Hold, ZoomOut }
public enum PlayerMoveStateEnum { UnitSelection, PickDestination }
public enum GameUnitMoveStateEnum { UnitSelection, UnitMoving, UnitCombat, TileClaimFeedback, MoveFinalised }
public enum Direction : int { Left, Right, Up, Down, None }
// ----------

// BOARD ENUMS
public enum HexTileTypeEnum { Void, Claimable, P1Spawn, P2Spawn, Selector }
public enum EndGameResult { Player1, Player2, Tie }
/// <summary>
/// Values start at 1, so a cast to int gives the player number passed to InputHelper, as
/// UnitSelectionManager does.
/// </summary>
public enum PlayerEnum { Player1 = 1, Player2 = 2 }
public enum HexDirections { Right, TopRight, TopLeft, Left, BottomLeft, BottomRight }
// ----------

// GAME UNIT ENUMS
public enum GameUnitTypeEnum { Malware, Spyware, Trojan }
// ----------
