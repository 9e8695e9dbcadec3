using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents an individual unit the player controls
/// on the game board. This class doesn't do the tile behavior
/// itself, that's handled by the shared <see cref="GameBoard"/>
/// class.
/// </summary>
public class GameUnit : MonoBehaviour
{
    public string unitName;
    public string unitDescription;
    public string unitClaim;

    public GameUnitTypeEnum unitType;

    public int moveRadius = 1;
    
    /// <summary>
    /// Offset grid position, compared by exact equality with the tile selector's offsetPosition
    /// when units are looked up or hit.
    /// </summary>
    public Vector2 position;
    public Vector2 spawnPosition;
    public PlayerEnum owner;

    // Last tiles claimed (for pretty animation as well as backing out
    // claims on units colliding)
    public List<Node> lastClaimedNodes;

    // Cleared at end of turn, checked when we cycle / set the highlighted
    // unit.
    public bool hasMovedThisTurn = false;

    // If this unit is blocked by both its enemy and map edges / void
    // tiles, it cannot move this turn.
    public bool isBlocked = false;
}
