/*
 * Builds and colours one hexagonal board tile. On Start it finds the GameBoard object and reads
 * its tile radius and half width. From these it fills a 24-vertex mesh with hand-written normals,
 * UVs and triangles, and gives that mesh to both the filter and the collider. It then gives the
 * renderer its own copies of a fill and a border material and colours them from the GameBoard
 * palette according to tileType. It also converts its offset grid position to cube coordinates to
 * measure hex distance to other tiles.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
public class HexTile : MonoBehaviour
{
    /// <summary>
    /// Slots 0-5 are the top ring, 6-11 and 12-17 the upper and lower edges of the side walls, and
    /// 18-23 the bottom ring; corners are repeated so walls and faces get separate normals.
    /// </summary>
    private Vector3[] Vertices = new Vector3[24];
    private Vector3[] Normals;
    /// <summary>
    /// Parallel to Vertices: UV[i] belongs to Vertices[i].
    /// </summary>
    private Vector2[] UV = new Vector2[24];
    private int[] Triangles;

    private GameBoard gameBoard;

    /// <summary>
    /// Column and row in an offset grid; offsetX and offsetY truncate them to ints.
    /// </summary>
    public Vector2 offsetPosition;
    public HexTileTypeEnum tileType;

    public bool isClaimed;
    public PlayerEnum claimedBy;

    public Material fillMaterial;
    public Material borderMaterial;

    public int offsetX { get { return (int)offsetPosition.x; } }
    public int offsetY { get { return (int)offsetPosition.y; } }
    /// <summary>
    /// Only Claimable tiles can be entered; spawn, void and selector tiles cannot.
    /// </summary>
    public bool canEnterTile { get { return tileType == HexTileTypeEnum.Claimable; } }

    private Vector2 HexPosition()
    {
        // Axial conversion that shifts x back by half the row, rounding odd rows down. Example:
        // offset (3, 5) gives x = 3 - (5 - 1) / 2 = 1, y = 5.
        int x = this.offsetX - (this.offsetY - (this.offsetY & 1)) / 2;
        int y = this.offsetY;
        return new Vector2(x, y);
    }

    private Vector3 CubePosition()
    {
        int x = this.offsetX - (this.offsetY - (this.offsetY & 1)) / 2;
        int z = this.offsetY;
        // Same axial x as HexPosition, with the third coordinate chosen so x + y + z = 0; offset
        // (3, 5) gives (1, -6, 5).
        int y = -x - z;
        return new Vector3(x, y, z);
    }

    public static float DistanceTo(HexTile hta, HexTile htb)
    {
        Vector3 aLoc = hta.CubePosition();
        Vector3 bLoc = htb.CubePosition();

        // Hex step distance is half the summed absolute cube differences. Example: offsets (0, 0)
        // and (3, 5) give cubes (0, 0, 0) and (1, -6, 5), so (1 + 6 + 5) / 2 = 6.
        return (Mathf.Abs(aLoc.x - bLoc.x) + Mathf.Abs(aLoc.y - bLoc.y) + Mathf.Abs(aLoc.z - bLoc.z)) / 2f;
    }

    public float DistanceTo(HexTile ht)
    {
        return HexTile.DistanceTo(this, ht);
    }

    void Start()
    {
        // Must come before GenerateMesh, because the vertex and colour steps read gameBoard; the
        // scene needs an object named GameBoard with that component.
        gameBoard = GameObject.Find("GameBoard").GetComponent<GameBoard>();
        GenerateMesh();
    }

    void GenerateMesh()
    {
        // The three vertex steps write disjoint slots of Vertices and UV, so their order is free;
        // normals and triangles are fixed tables indexed to match them.
        this.CalcTopVerts();
        this.CalcBottomVerts();
        this.CalcSideVerts();
        this.CalcNormals();
        this.CalcTriangles();

        Mesh mesh = new Mesh { name = "HexTile Mesh" };
        mesh.vertices = Vertices;
        mesh.uv = UV;
        mesh.triangles = Triangles;
        mesh.normals = Normals;

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        MeshCollider meshCollider = GetComponent<MeshCollider>();

        meshFilter.mesh = mesh;
        // The collider uses the same mesh as the renderer, so ray hits follow the drawn shape.
        meshCollider.sharedMesh = mesh;

        // new Material copies the loaded asset, so colouring this tile leaves the asset and other
        // tiles unchanged.
        this.fillMaterial = new Material(Resources.Load<Material>("Art/Materials/Hex/Fill"));
        this.borderMaterial = new Material(Resources.Load<Material>("Art/Materials/Hex/Border"));
        renderer.materials = new Material[] { this.fillMaterial, this.borderMaterial };
        UpdateTileColors();
    }

    public void SetTileType(HexTileTypeEnum type)
    {
        this.tileType = type;
        UpdateTileColors();
    }

    private void UpdateTileColors()
    {
        // Before GenerateMesh runs, SetTileType only stores the type; GenerateMesh applies the
        // colours once the materials exist.
        if (borderMaterial == null || fillMaterial == null)
            return;

        switch (this.tileType)
        {
            case HexTileTypeEnum.P1Spawn:
                this.borderMaterial.color = gameBoard.tileColorP1SpawnBorder;
                this.fillMaterial.color = gameBoard.tileColorP1SpawnFill;
                break;
            case HexTileTypeEnum.P2Spawn:
                this.borderMaterial.color = gameBoard.tileColorP2SpawnBorder;
                this.fillMaterial.color = gameBoard.tileColorP2SpawnFill;
                break;
            case HexTileTypeEnum.Claimable:
                this.borderMaterial.color = gameBoard.tileColorClaimableBorder; 
                this.fillMaterial.color = gameBoard.tileColorUnclaimedFill;
                break;
            case HexTileTypeEnum.Void:
                this.borderMaterial.color = gameBoard.tileColorVoidBorder; 
                this.fillMaterial.color = gameBoard.tileColorVoidFill;
                break;
            case HexTileTypeEnum.Selector:
                this.borderMaterial.color = gameBoard.tileColorTileSelectorBorder;
                this.fillMaterial.color = gameBoard.tileColorTileSelectorFill;
                break;
            default:
                // Other tile types get a white border and keep their current fill colour.
                this.borderMaterial.color = Color.white;
                break;
        }
    }

    /// <summary>
    /// Each triple indexes Vertices: the top hexagon is split into four triangles, each wall is a
    /// quad of two triangles joining an upper-edge pair (6-11) to the pair below it (12-17), and
    /// the bottom repeats the top split with reversed winding, e.g. top 1, 0, 5 against bottom 19,
    /// 23, 18, so it faces down.
    /// </summary>
    void CalcTriangles()
    {
        this.Triangles = new int[] 
        {
            //Top face
            1, 0, 5,
            2, 4, 3,
            2, 1, 4,
            1, 5, 4,

            //Side walls
            7, 12, 6,
            7, 13, 12,
            8, 13, 7,
            8, 14, 13,
            9, 14, 8,
            9, 15, 14,
            10, 15, 9,
            10, 16, 15,
            11, 16, 10,
            11, 17, 16,
            6, 17, 11,
            6, 12, 17,

            //Bottom face
            19, 23, 18,
            20, 21, 22,
            20, 23, 19,
            20, 22, 23
        };
    }

    void CalcNormals()
    {
        // Top corners point up and bottom corners down; side corners get horizontal normals, with
        // 12-17 repeating the normals of 6-11 so a wall's upper and lower edges shade alike.
        this.Normals = new Vector3[]
        {
            //Top
            new Vector3(0, 1, 0), //0
            new Vector3(0, 1, 0), //1
            new Vector3(0, 1, 0), //2
            new Vector3(0, 1, 0), //3
            new Vector3(0, 1, 0), //4
            new Vector3(0, 1, 0), //5

            //Sides
            new Vector3(1, 0, 0), //6
            new Vector3(1, 0, 1), //7
            new Vector3(-1, 0, 1), //8
            new Vector3(-1, 0, 0), //9
            new Vector3(-1, 0, -1), //10
            new Vector3(1, 0, -1), //11
            new Vector3(1, 0, 0), //12
            new Vector3(1, 0, 1), //13
            new Vector3(-1, 0, 1), //14
            new Vector3(-1, 0, 0), //15
            new Vector3(-1, 0, -1), //16
            new Vector3(1, 0, -1), //17

            //Bottom
            new Vector3(0, -1, 0), //18
            new Vector3(0, -1, 0), //19
            new Vector3(0, -1, 0), //20
            new Vector3(0, -1, 0), //21
            new Vector3(0, -1, 0), //22
            new Vector3(0, -1, 0)  //23
        };
    }

    /// <summary>
    /// Corners lie on the y = 0 plane with the pointed ends on the z axis, at z = ±radius and x =
    /// ±halfWidth, z = ±radius / 2. UVs map the bounding box to 0..1 with v = 0.5 - z / (2 *
    /// radius), so corner 1 at z = -radius / 2 gets v = 0.75.
    /// </summary>
    void CalcTopVerts()
    {
        // Top vertices
        this.Vertices[0] = new Vector3(0, 0, -gameBoard.hexTileRadius);
        this.UV[0] = new Vector2(0.5f, 1);          
        this.Vertices[1] = new Vector3(gameBoard.hexTileHalfWidth, 0, -gameBoard.hexTileRadius / 2);
        this.UV[1] = new Vector2(1, 0.75f);
        this.Vertices[2] = new Vector3(gameBoard.hexTileHalfWidth, 0, gameBoard.hexTileRadius / 2);
        this.UV[2] = new Vector2(1, 0.25f);
        this.Vertices[3] = new Vector3(0, 0, gameBoard.hexTileRadius);
        this.UV[3] = new Vector2(0.5f, 0);          
        this.Vertices[4] = new Vector3(-gameBoard.hexTileHalfWidth, 0, gameBoard.hexTileRadius / 2);
        this.UV[4] = new Vector2(0, 0.25f);          
        this.Vertices[5] = new Vector3(-gameBoard.hexTileHalfWidth, 0, -gameBoard.hexTileRadius / 2);
        this.UV[5] = new Vector2(0, 0.75f);          
    }

    /// <summary>
    /// The same six corners one unit lower, at y = -1, so the tile is always 1 unit thick whatever
    /// its radius.
    /// </summary>
    void CalcBottomVerts()
    {
        // Bottom Vertices
        this.Vertices[18] = new Vector3(0, -1, -gameBoard.hexTileRadius);
        this.UV[18] = new Vector2(0.5f, 1);          
        this.Vertices[19] = new Vector3(gameBoard.hexTileHalfWidth, -1, -gameBoard.hexTileRadius / 2);
        this.UV[19] = new Vector2(1, 0.75f);
        this.Vertices[20] = new Vector3(gameBoard.hexTileHalfWidth, -1, gameBoard.hexTileRadius / 2);
        this.UV[20] = new Vector2(1, 0.25f);
        this.Vertices[21] = new Vector3(0, -1, gameBoard.hexTileRadius);
        this.UV[21] = new Vector2(0.5f, 0);         
        this.Vertices[22] = new Vector3(-gameBoard.hexTileHalfWidth, -1, gameBoard.hexTileRadius / 2);
        this.UV[22] = new Vector2(0, 0.25f);         
        this.Vertices[23] = new Vector3(-gameBoard.hexTileHalfWidth, -1, -gameBoard.hexTileRadius / 2);
        this.UV[23] = new Vector2(0, 0.75f);
    }

    /// <summary>
    /// Slots 6-11 repeat the top corners and slots 12-17 sit directly below them at y = -1, giving
    /// the walls their own vertices for horizontal normals.
    /// </summary>
    void CalcSideVerts()
    {
        // Side Vertices
        this.Vertices[6] = new Vector3(0, 0, -gameBoard.hexTileRadius);
        this.UV[6] = new Vector2(0.5f, 1);          
        this.Vertices[7] = new Vector3(gameBoard.hexTileHalfWidth, 0, -gameBoard.hexTileRadius / 2);
        this.UV[7] = new Vector2(1, 0.75f);
        this.Vertices[8] = new Vector3(gameBoard.hexTileHalfWidth, 0, gameBoard.hexTileRadius / 2);
        this.UV[8] = new Vector2(1, 0.25f);
        this.Vertices[9] = new Vector3(0, 0, gameBoard.hexTileRadius);
        this.UV[9] = new Vector2(0.5f, 0);         
        this.Vertices[10] = new Vector3(-gameBoard.hexTileHalfWidth, 0, gameBoard.hexTileRadius / 2);
        this.UV[10] = new Vector2(0, 0.25f);         
        this.Vertices[11] = new Vector3(-gameBoard.hexTileHalfWidth, 0, -gameBoard.hexTileRadius / 2);
        this.UV[11] = new Vector2(0, 0.75f);         

        // Side-Bottom
        this.Vertices[12] = new Vector3(0, -1, -gameBoard.hexTileRadius);
        this.UV[12] = new Vector2(0, 0.75f);
        this.Vertices[13] = new Vector3(gameBoard.hexTileHalfWidth, -1, -gameBoard.hexTileRadius / 2);
        this.UV[13] = new Vector2(0.5f, 1f);
        this.Vertices[14] = new Vector3(gameBoard.hexTileHalfWidth, -1, gameBoard.hexTileRadius / 2);
        this.UV[14] = new Vector2(1, 0.75f);
        this.Vertices[15] = new Vector3(0, -1, gameBoard.hexTileRadius);
        this.UV[15] = new Vector2(1, 0.25f);         
        this.Vertices[16] = new Vector3(-gameBoard.hexTileHalfWidth, -1, gameBoard.hexTileRadius / 2);
        this.UV[16] = new Vector2(0.5f, 0);         
        this.Vertices[17] = new Vector3(-gameBoard.hexTileHalfWidth, -1, -gameBoard.hexTileRadius / 2);
        this.UV[17] = new Vector2(0, 0.25f);
    }

    /// <summary>
    /// Colours the border directly without changing tileType, so the next SetTileType overwrites
    /// it; the material exists only after GenerateMesh has run.
    /// </summary>
    public void SetBorderColor(Color color)
    {
        this.borderMaterial.color = color;
    }

    public void SetFillColor(Color color)
    {
        this.fillMaterial.color = color;
    }
}
