/*
 * Holds one level's settings and its tile layout as a jagged array of rows. claimableTiles
 * recounts the Claimable entries on every read and needs tileMap to be set.
 */
using UnityEngine;

public class LevelData
{
    public float victoryPercentage = 0.5f;
    public int turnsHeld = 1;
    public bool hideVoidTiles = false;

    public HexTileTypeEnum[][] tileMap;
    public string levelName = string.Empty;
    public int claimableTiles
    {
        get
        {
            int r = 0;
            for (int i = 0; i < this.tileMap.Length; i++)
                for (int j = 0; j < this.tileMap[i].Length; j++)
                    if (this.tileMap[i][j] == HexTileTypeEnum.Claimable)
                        r += 1;
            return r;
        }
    }
}
