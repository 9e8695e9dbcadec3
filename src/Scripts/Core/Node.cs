/*
 * A grid point with integer coordinates and a neighbour list that the constructor creates empty.
 * PossibleDirections holds two alternative sets of six (x, y) neighbour offsets, and callers
 * choose which set applies. Both DistanceTo overloads give straight-line Euclidean distance, not
 * hex steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class Node
{
    public Node()
    {
        this.neighbours = new List<Node>();
    }

    public List<Node> neighbours;
    public int x;
    public int y;

    public static readonly Vector2[][] PossibleDirections = new Vector2[][]
    {
        new Vector2[]
        {
            new Vector2(1f, 0f),
            new Vector2(0f, -1f),
            new Vector2(-1f, -1f),
            new Vector2(-1f, 0f),
            new Vector2(-1f, 1f),
            new Vector2(0f, 1f)
        },
        new Vector2[]
        {
            new Vector2(1f, 0f),
            new Vector2(1f, -1f),
            new Vector2(0f, -1f),
            new Vector2(-1f, 0f),
            new Vector2(0f, 1f),
            new Vector2(1f, 1f)
        }
    };

    public float DistanceTo(Node n)
    {
        return Vector2.Distance(new Vector2(this.x, this.y), new Vector2(n.x, n.y));
    }

    public float DistanceTo(Vector2 v)
    {
        return Vector2.Distance(new Vector2(this.x, this.y), v);
    }

    public Vector2 ToVector2()
    {
        return new Vector2(x, y);
    }

    public override string ToString()
    {
        return "[" + this.x + "," + this.y + "]";
    }
}
