/*
 * Builds and runs a hex-grid game board. SetupLevel turns a jagged, row-major layout into tile
 * objects keyed by (column, row), a pathfinding node grid whose neighbours depend on row parity, a
 * keyboard-movable tile selector, and two teams of units placed on spawn tiles. Offset coordinates
 * map to world X/Z through sizes derived from hexTileRadius, which Start computes, so Start must
 * run before SetupLevel. Movement ranges and paths come from Dijkstra-style searches that treat
 * occupied tiles specially. Paths live in the shared currentPath, which line drawing, tile
 * claiming and per-frame unit movement all read and consume.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;




public class GameBoard : MonoBehaviour {

	[HideInInspector]
	public float hexTileHalfWidth;
	[HideInInspector]
	public int hexTileHeight;
	[HideInInspector]
	public float hexRowHeight;
	[HideInInspector]
	public float hexTileWidth;
	[HideInInspector]
	public float hexExtraHeight;
	[HideInInspector]
	public float hexEdge;
	public GameManager gameManager;

	/// <summary>
	/// Per-player count of claimed tiles. Start seeds both players with 0, and ClaimTile moves
	/// counts between them when a tile changes owner.
	/// </summary>
	public Dictionary<PlayerEnum,int> claimedTileCounts = new Dictionary<PlayerEnum,int>();
	/// <summary>
	/// Number of Claimable cells in the layout. It is only incremented while generating the grid
	/// and is reset to 0 in Start.
	/// </summary>
	public int claimableTileCount;

	public Color playerOneColor = new Color(1f, 0.4f, 0f);
	public Color playerTwoColor = Color.cyan;

	public Material playerOneMaterial;
	public Material playerTwoMaterial;

	public  HexTileTypeEnum[][] BoardLayout;
	public bool hideVoidTiles;

	/// <summary>
	/// Tile components keyed by (column, row) offset coordinates. The dictionary is rebuilt by
	/// ClearHexGrid, and a lookup with a missing key throws.
	/// </summary>
	Dictionary<Vector2, HexTile> hexes;

	/// <summary>
	/// Pathfinding nodes indexed [column, row] and sized to the widest row. Cells past the end of a
	/// shorter row stay null, and every loop over the grid skips them.
	/// </summary>
	Node[,] pfGraph;

	public GameObject hexContainer;

	public Color tileColorVoidBorder = new Color(0f, 0f, 0f, 0.6f);
	public Color tileColorVoidFill = new Color(0f, 0f, 0f, 1.0f);

	public Color tileColorClaimableBorder = new Color(0.3f, 0.7f, 0.3f);

	public Color tileColorUnclaimedFill = new Color(0f, 0f, 0f, 0f);
	public Color tileColorPlayerOneClaimedFill = new Color(1f, 0.5f, 0f, 0.5f);
	public Color tileColorPlayerTwoClaimedFill = new Color(0f, 1f, 1f, 0.5f);

	public Color tileColorP1SpawnBorder = new Color(1f, 0.3f, 0f);
	public Color tileColorP1SpawnFill = new Color(1f, 0.8f, 0f, 0.2f);

	public Color tileColorP2SpawnBorder = new Color(0f, 1f, 1f);
	public Color tileColorP2SpawnFill = new Color(0f, 1f, 1f, 0.2f);

	public Color tileColorTileSelectorBorder = new Color(1.0f, 0.5f, 0f);
	public Color tileColorTileSelectorFill = new Color(1.0f, 0.5f, 0f, 0.2f);

	public Color tileColorSelectableTileBorder = Color.green;

	public GameObject tileSelector;

	public HexTile tileSelectorHex;
	public int hexTileRadius = 2;



	public GameObject tileSelectorLine;

	public Color tileSelectorLineColor = Color.red;

	public float tileSelectorLineWidth = 0.2f;





	public GameObject selectedUnit;
	public List<Node> selectedUnitMovementGraph;

	public Vector3 selectedUnitDestination;

	public List<Node> currentPath;
		


	public GameObject[] unitPrefabs;


	public GameObject playerOneUnitContainer;

	public GameObject playerTwoUnitContainer;

	/// <summary>
	/// Picks are assigned in order to Player1 spawn tiles, while Player2 uses its list from the
	/// last entry backwards. Index 2, the middle of five, marks each side's center unit.
	/// </summary>
	GameUnitTypeEnum[] Player1UnitPicks = new GameUnitTypeEnum[]{
		GameUnitTypeEnum.Spyware,
		GameUnitTypeEnum.Malware,
		GameUnitTypeEnum.Trojan,
		GameUnitTypeEnum.Malware,
		GameUnitTypeEnum.Spyware
	};

	GameUnitTypeEnum[] Player2UnitPicks = new GameUnitTypeEnum[]{
		GameUnitTypeEnum.Spyware,
		GameUnitTypeEnum.Malware,
		GameUnitTypeEnum.Trojan,
		GameUnitTypeEnum.Malware,
		GameUnitTypeEnum.Spyware
	};

	public List<GameUnit> allUnits;

	public GameUnit playerOneCenterUnit;
	public GameUnit playerTwoCenterUnit;

	public Vector3 unitPlacementOnTile = new Vector3(0f, 1f, 0f);

	/// <summary>
	/// Derives hex sizes from hexTileRadius. With radius 2: height 4, row height 3, half width
	/// sqrt(4 - 1) ≈ 1.732, width ≈ 3.464, extra height 1 and edge 2.
	/// </summary>
	void CalcHexTileInfo()
	{
		

		hexTileHeight = hexTileRadius * 2;
		hexRowHeight = (1.5f * hexTileRadius);
		hexTileHalfWidth = Mathf.Sqrt(hexTileRadius*hexTileRadius - (hexTileRadius/2 * (hexTileRadius/2)));

	
		hexTileWidth = 2f*hexTileHalfWidth;
		hexExtraHeight = (hexTileHeight - hexRowHeight);
		hexEdge = hexRowHeight - hexExtraHeight;
	}
	// Use this for initialization
	void Start () {

		// Resets the counters before any level is built, because GenerateHexGrid only adds to
		// claimableTileCount. The sizes computed here feed every coordinate conversion.
		claimedTileCounts = new Dictionary<PlayerEnum, int>();
		claimedTileCounts.Add(PlayerEnum.Player1, 0);
		claimedTileCounts.Add(PlayerEnum.Player2, 0);

		claimableTileCount = 0;



		CalcHexTileInfo();


		tileSelectorLine = new GameObject();
		tileSelectorLine.name = "TileSelectorLine";

		tileSelectorLine.transform.position = Vector3.zero;
		tileSelectorLine.transform.parent = this.transform;
	}



	/// <summary>
	/// The order matters. Tiles must exist before units and the selector can look them up, the node
	/// grid needs BoardLayout, and the camera frames the renderers under hexContainer.
	/// </summary>
	public void SetupLevel(HexTileTypeEnum[][] levelData)
	{
		BoardLayout = levelData;
		GenerateHexGrid(BoardLayout);
		GeneratePathfindingGraph();
		GenerateTileSelector();
		GeneratePlayerUnits();
		RepositionCamera();
	}

	void RepositionCamera()
	{
		// A default Bounds is centered at the origin with zero size, so encapsulating the tiles
		// always keeps the origin inside the box.
		Bounds bounds = new Bounds();

		foreach(Renderer r in hexContainer.GetComponentsInChildren<Renderer>())
		{
			if(r == null)
				continue;

			bounds.Encapsulate(r.bounds);
		}

		// Height is chosen so the board's half width fits the camera's field-of-view angle, plus a
		// margin of 2. For example, extents.x of 10 with a 60° field of view gives 10 / tan 30° +
		// 2 ≈ 19.3.
		float dist = (bounds.extents.x / Mathf.Tan(Camera.main.fieldOfView / 2 * Mathf.Deg2Rad)) + 2;


		float back = bounds.center.z - 1;

		// At a pitch of about 80° the camera is pulled back 10 units and lowered 5.
		if(Camera.main.transform.eulerAngles.x >= 79.5f && Camera.main.transform.eulerAngles.x <= 80.5f)
		{
			back -= 10.0f;
			dist -= 5.0f;
		}


		Camera.main.transform.position = new Vector3(bounds.center.x, dist, back );
	}


	/// <summary>
	/// Returns the first prefab whose GameUnit has the requested type, or null if none matches. The
	/// caller then places no unit on that spawn.
	/// </summary>
	GameObject GetUnitPrefab(GameUnitTypeEnum unitType)
	{
		foreach(GameObject prefab in unitPrefabs)
		{
			if(prefab.GetComponent<GameUnit>().unitType == unitType)
			{
				return prefab;
			}
		}

		return null;
	}

	/// <summary>
	/// Walks the tiles in the dictionary's enumeration order and fills spawn tiles until each pick
	/// list runs out. Extra spawn tiles stay empty. The spawn position is stored so respawnUnit can
	/// return the unit there later.
	/// </summary>
	void GeneratePlayerUnits()
	{
		allUnits = new List<GameUnit>();

		int p1Unit = 0;
		// Player2 counts down from the last pick, so its picks are placed in reverse order.
		int p2Unit = Player2UnitPicks.Length - 1;

		foreach(HexTile h in hexes.Values)
		{
			if(h.tileType == HexTileTypeEnum.P1Spawn && p1Unit < Player1UnitPicks.Length)
			{
				GameObject prefab = GetUnitPrefab(Player1UnitPicks[p1Unit]);

				if(prefab != null)
				{
					// The position passed to Instantiate is overwritten on the next line by the
					// layout-derived position, raised by unitPlacementOnTile.
					GameObject newGameUnit = (GameObject)Instantiate(prefab, h.transform.position + Vector3.up, Quaternion.identity);
					newGameUnit.transform.position = HexPositionToWorldPosition(h.offsetPosition) + unitPlacementOnTile;
					newGameUnit.transform.parent = playerOneUnitContainer.transform;
					newGameUnit.transform.eulerAngles = new Vector3(-20, 180, 0);



					// Every material slot on every renderer is replaced with the team material.
					// The array is read, edited and assigned back as a whole.
					foreach(Renderer r in newGameUnit.GetComponentsInChildren<Renderer>())
					{
						Material[] mats = r.materials;
						for(int i = 0; i < mats.Length; i++)
						{
							mats[i] = playerOneMaterial;
						}

						r.materials = mats;
					}

					GameUnit unitData = newGameUnit.GetComponent<GameUnit>();

					unitData.position = h.offsetPosition;
					unitData.spawnPosition = h.offsetPosition;

					unitData.owner = PlayerEnum.Player1;


					// The third Player1 pick becomes the center unit. The final MoveTileSelectorTo
					// needs it to have been placed.
					if(p1Unit == 2)
						playerOneCenterUnit = unitData;

					allUnits.Add(unitData);
				}

				p1Unit++;
			}
			else if(h.tileType == HexTileTypeEnum.P2Spawn && p2Unit >= 0)
			{
				GameObject prefab = GetUnitPrefab(Player2UnitPicks[p2Unit]);
			
				if(prefab != null)
				{
			
					GameObject newGameUnit = (GameObject)Instantiate(prefab, h.transform.position + Vector3.up, Quaternion.identity);
					newGameUnit.transform.position = HexPositionToWorldPosition(h.offsetPosition) + unitPlacementOnTile;
					newGameUnit.transform.parent = playerTwoUnitContainer.transform;
					newGameUnit.transform.eulerAngles = new Vector3(-20, 180, 0);

					foreach(Renderer r in newGameUnit.GetComponentsInChildren<Renderer>())
					{
						Material[] mats = r.materials;
						for(int i = 0; i < mats.Length; i++)
						{
							mats[i] = playerTwoMaterial;
						}

						r.materials = mats;
					}

					GameUnit unitData = newGameUnit.GetComponent<GameUnit>();


			
					unitData.position = h.offsetPosition;
					unitData.spawnPosition = h.offsetPosition;

					unitData.owner = PlayerEnum.Player2;

					// p2Unit counts down, so index 2 is also the middle pick of Player2's list.
					if(p2Unit == 2)
						playerTwoCenterUnit = unitData;

					allUnits.Add(unitData);
				}

				p2Unit--;
			}
		}

		MoveTileSelectorTo(playerOneCenterUnit.position);
	}


	/// <summary>
	/// Looks up the offset for this row parity in Node.PossibleDirections, because odd rows sit
	/// half a tile to the right. A null target, meaning a short row, adds no edge.
	/// </summary>
	void AddGraphNeighbour(int x, int y, HexDirections direction)
	{
		int rowIndex = y % 2;

		Vector2 rowDir = Node.PossibleDirections[rowIndex][(int)direction];


		Node nextTile = pfGraph[(int)(x+ rowDir.x), (int)(y + rowDir.y)];

		if(nextTile == null)
			return;

		pfGraph[x,y].neighbours.Add(nextTile);
	}


	/// <summary>
	/// Tiles that cannot be entered cost 100000000, so paths avoid them unless nothing else
	/// connects.
	/// </summary>
	float CostToEnterTile(int x, int y)
	{
		HexTile hex = hexes[new Vector2(x, y)];

		return hex.canEnterTile ? 1 : 100000000f;
	}

	/// <summary>
	/// Builds the graph in two passes, so every node exists before any neighbour link is made.
	/// </summary>
	void GeneratePathfindingGraph()
	{
		int maxCol = 0;
		for(int i = 0; i < BoardLayout.Length; i++)
		{
			if(maxCol < BoardLayout[i].Length)
				maxCol = BoardLayout[i].Length;
		}

		pfGraph = new Node[maxCol,BoardLayout.Length];

		for(int y = 0; y < BoardLayout.Length; y++)
		{
			for(int x = 0; x < BoardLayout[y].Length; x++)
			{
				pfGraph[x, y] = new Node(){ x = x, y = y};
			}
		}

		for(int y = 0; y < BoardLayout.Length; y++)
		{
			for(int x = 0; x < BoardLayout[y].Length; x++)
			{
				// The guards keep lookups inside the grid. A parity test allows diagonal links at
				// the left edge on odd rows and at the right edge on even rows, because those
				// rows' diagonals shift inward.
				if( x > 0)	AddGraphNeighbour(x, y, HexDirections.Left);
				if(x < maxCol-1) AddGraphNeighbour(x, y, HexDirections.Right);
				if( (x > 0 || y % 2 == 1) && y > 0) AddGraphNeighbour(x, y, HexDirections.TopLeft);
				if( (x < maxCol-1 || y % 2 == 0) && y > 0) AddGraphNeighbour(x, y, HexDirections.TopRight);

				if( (x > 0 || y % 2 == 1) && y < BoardLayout.Length - 1) AddGraphNeighbour(x, y, HexDirections.BottomLeft);
				if( (x < maxCol-1 || y % 2 == 0) && y < BoardLayout.Length - 1) AddGraphNeighbour(x, y, HexDirections.BottomRight);
			}
		}
	
	}







	/// <summary>
	/// Clamps the row first and then the column against that row's own length, so jagged layouts
	/// never place the selector past a row's end.
	/// </summary>
	public void MoveTileSelectorTo(Vector2 newPos)
	{

		int x = (int)newPos.x;
		int y = (int)newPos.y;
		
		y = Mathf.Clamp(y, 0, BoardLayout.Length-1);
		x = Mathf.Clamp(x, 0, BoardLayout[y].Length-1);
		
		tileSelectorHex.offsetPosition = new Vector2(x, y);
		


		tileSelector.transform.position = HexPositionToWorldPosition(tileSelectorHex.offsetPosition) + new Vector3(0, 0.1f, 0);
	}

	/// <summary>
	/// Remaps arrow directions by the camera's yaw in 90° bands so that input matches the on-screen
	/// view. Yaw from 0 to 45° or above 315° leaves the direction unchanged. At 90° yaw, for
	/// example, Left becomes Up.
	/// </summary>
	public Direction CameraBasedDirection(Direction dir)
	{
		Direction newDir = dir;
		float angle = Camera.main.transform.eulerAngles.y;



		if(angle > 45 && angle <= 135)
		{
			if(dir == Direction.Left)
			{
				newDir = Direction.Up;
			}
			else if(dir == Direction.Up)
			{
				newDir = Direction.Right;
			}
			else if(dir == Direction.Right)
			{
				newDir = Direction.Down;
			}
			else if(dir == Direction.Down)
			{
				newDir = Direction.Left;
			}
		}
		else if(angle > 135 && angle <= 225)
		{
			if(dir == Direction.Left)
			{
				newDir = Direction.Right;
			}
			else if(dir == Direction.Up)
			{
				newDir = Direction.Down;
			}
			else if(dir == Direction.Right)
			{
				newDir = Direction.Left;
			}
			else if(dir == Direction.Down)
			{
				newDir = Direction.Up;
			}
		}
		else if(angle > 225 && angle <= 315)
		{
			if(dir == Direction.Left)
			{
				newDir = Direction.Down;
			}
			else if(dir == Direction.Up)
			{
				newDir = Direction.Left;
			}
			else if(dir == Direction.Right)
			{
				newDir = Direction.Up;
			}
			else if(dir == Direction.Down)
			{
				newDir = Direction.Right;
			}
		}

		return newDir;

	}

	public void MoveTileSelector(Direction dir)
	{
		Direction newDir = CameraBasedDirection(dir);

		switch(newDir)
		{
			case Direction.Left: MoveTileSelectorTo(new Vector2(tileSelectorHex.offsetPosition.x - 1, tileSelectorHex.offsetPosition.y)); break;
			case Direction.Right: MoveTileSelectorTo(new Vector2(tileSelectorHex.offsetPosition.x + 1, tileSelectorHex.offsetPosition.y)); break;
			// Up increases the row index, which moves toward larger world Z.
			case Direction.Up: MoveTileSelectorTo(new Vector2(tileSelectorHex.offsetPosition.x, tileSelectorHex.offsetPosition.y + 1)); break;
			case Direction.Down: MoveTileSelectorTo(new Vector2(tileSelectorHex.offsetPosition.x, tileSelectorHex.offsetPosition.y - 1)); break;
		}
	}

	// Update is called once per frame
	void Update () {

		// Editor-only visual of the current path, drawn as scene-view lines offset by one unit in
		// Z.
		if(currentPath != null)
		{

			for(int i = 0; i < currentPath.Count-1; i++)
			{
				Vector3 from = HexPositionToWorldPosition(new Vector2(currentPath[i].x, currentPath[i].y)) + new Vector3(0,0, 1);
				Vector3 to = HexPositionToWorldPosition(new Vector2(currentPath[i+1].x, currentPath[i+1].y)) + new Vector3(0,0, 1);


				Debug.DrawLine(from, to, Color.red);
			}
		}
	}

	/// <summary>
	/// Arrow keys move the selector. Space rotates the camera 90° about Y, which changes how
	/// CameraBasedDirection remaps later input.
	/// </summary>
	void HandleInput()
	{
		if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			MoveTileSelector(Direction.Left);
		}
		else if(Input.GetKeyDown(KeyCode.RightArrow))
		{
			MoveTileSelector(Direction.Right);
		}
		else if(Input.GetKeyDown(KeyCode.UpArrow))
		{
			MoveTileSelector(Direction.Up);
		}
		else if(Input.GetKeyDown(KeyCode.DownArrow))
		{
			MoveTileSelector(Direction.Down);
		}
		else if(Input.GetKeyDown(KeyCode.Space))
		{
			Camera.main.transform.eulerAngles += new Vector3(0, 90, 0);
		}
	}



	/// <summary>
	/// Creates the selector as its own HexTile, then moves it to the first Claimable cell in
	/// row-major order. If there is none it stays at (0,0).
	/// </summary>
	void GenerateTileSelector()
	{
		tileSelector = new GameObject();
		tileSelector.name = "TileSelector";
		
		tileSelector.transform.position = HexPositionToWorldPosition(Vector2.zero);
		tileSelector.transform.position += new Vector3(0, 0.1f, 0);
		tileSelector.transform.parent = this.transform;

		tileSelector.AddComponent("HexTile");

		tileSelectorHex = tileSelector.GetComponent<HexTile>();
		tileSelectorHex.SetTileType(HexTileTypeEnum.Selector);
		tileSelectorHex.offsetPosition = Vector2.zero;


		for(int y = 0; y < BoardLayout.Length; y++)
		{
			for(int x = 0; x < BoardLayout[y].Length; x++)
			{
				if(BoardLayout[y][x] == HexTileTypeEnum.Claimable)
				{
					MoveTileSelectorTo(new Vector2(x, y));
					return;
				}

			}
		
		}
	}

	void GenerateHexGrid(HexTileTypeEnum[][] layout)
	{

		ClearHexGrid();



		for(int y = 0; y < layout.Length; y++)
		{

			for(int x = 0; x < layout[y].Length; x++)
			{
				Vector2 hexCoord = new Vector2(x, y);
				Vector3 pos = HexPositionToWorldPosition(hexCoord);

				if(layout[y][x] == HexTileTypeEnum.Claimable)
				{
					claimableTileCount++;
				}
				
				GameObject newHex = new GameObject();
				// The format puts the column first, so column 3, row 5 of a Claimable cell is
				// named "HexTile_3x5_Claimable".
				newHex.name = string.Format ("HexTile_{1}x{0}_{2}", y, x, layout[y][x]);
				newHex.transform.position = pos;
				
				newHex.transform.parent = hexContainer.transform;
				// Void tiles still get an object and a dictionary entry. They are only deactivated
				// when hideVoidTiles is set, so lookups by coordinate keep working.
				newHex.SetActive(!(hideVoidTiles && layout[y][x] == HexTileTypeEnum.Void));
				
				newHex.AddComponent("HexTile");
				
				HexTile tileScript = newHex.GetComponent<HexTile>();
				
				tileScript.SetTileType(layout[y][x]);
				
				tileScript.offsetPosition = hexCoord;
				
				hexes.Add(hexCoord, tileScript);
			}
		}

	}






	/// <summary>
	/// Builds a rectangular layout in which every cell is Claimable, then generates it like any
	/// loaded level.
	/// </summary>
	void GenerateHexGrid(int cols, int rows)
	{

		BoardLayout = new HexTileTypeEnum[rows][];
		
		for(int y = 0; y < rows; y++)
		{
			BoardLayout[y] = new HexTileTypeEnum[cols];
			for(int x = 0; x < cols; x++)
			{			
				BoardLayout[y][x] = HexTileTypeEnum.Claimable;

			}
		}

		GenerateHexGrid(BoardLayout);

	}

	void ClearHexGrid()
	{

		// Children are destroyed from last to first so the loop index stays valid while the child
		// list changes.
		for(int i = hexContainer.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(hexContainer.transform.GetChild(i).gameObject);
		}

		hexes = new Dictionary<Vector2, HexTile>();
	}

	/// <summary>
	/// Converts a world point back to offset coordinates. The plane is cut into rectangles one tile
	/// wide and one row high, and the point's offset inside its rectangle is tested against the
	/// slanted hex edges to decide which tile it lies in.
	/// </summary>
	Vector2 WorldPositionToHexPosition(Vector3 pos)
	{
		// Shifting by half a width and one radius moves tile (0,0)'s lower-left bound to the
		// origin. For radius 2, world (0,0,0) becomes (1.732, 2), which falls in rectangle (0,0)
		// and resolves to tile (0,0).
		float fullPosX = pos.x + hexTileHalfWidth;
		float fullPosY = pos.z + hexTileRadius;


		
		int originCol = (int)Mathf.Floor(fullPosX / hexTileWidth);
		
		int originRow = (int)Mathf.Floor(fullPosY / hexRowHeight);
		
		
		
		// Abs keeps the in-rectangle offsets positive, because C# % keeps the sign of a negative
		// dividend.
		float modX = Mathf.Abs(fullPosX % hexTileWidth);
		float modY = Mathf.Abs(fullPosY % hexRowHeight);
		
		bool isEvenRow = (originRow % 2 == 0);
		
		
		// This is the slope of the hex's upper edges, rise over half width. For radius 2 it is 1 /
		// 1.732 ≈ 0.577.
		float slopeModifier = hexExtraHeight / hexTileHalfWidth;
			
			
		int row = originRow;
		int col = originCol;
		
		
		// On even rows, a point below the left slanted edge belongs to the odd row beneath, one
		// column to the left. A point below the right edge belongs to the odd row beneath in the
		// same column.
		if(isEvenRow)
		{
			row = originRow;
			col = originCol;
			
			if(modY < hexExtraHeight - (modX * slopeModifier))
			{
				row = originRow - 1;
				col = originCol - 1;
				
			}
			else if(modY < -hexExtraHeight + (modX * slopeModifier))
			{
				row = originRow - 1;
				col = originCol;
				
			}
			
		}
		else 
		{
			// On odd rows the rectangle straddles two tiles of this row. In the right half, the
			// point is tested against a descending edge; in the left half, against a rising one.
			if(modX >= hexTileHalfWidth)
			{
				
				if(modY < (2f * hexExtraHeight) - (modX * slopeModifier))
				{
					row = originRow - 1;
					col = originCol;
					
				}
				else 
				{
					row = originRow;
					col = originCol;
					
				}
				
			}
			
			if(modX < hexTileHalfWidth)
			{
				
				
				if(modY < modX * slopeModifier)
				{
					row = originRow - 1;
					col = originCol;
					
					
				}
				else 
				{
					row = originRow;
					col = originCol - 1;
					
				}
				
			}
		}
		
		// The result is (column, row), matching the keys of hexes.
		return new Vector2(col, row);
	}

	/// <summary>
	/// Odd rows shift right by half a width, and rows are 1.5 radii apart in Z. With radius 2,
	/// (1,1) maps to about (5.196, 0, 3).
	/// </summary>
	Vector3 HexPositionToWorldPosition(Vector2 hexCoords)
	{

		float xPos = (hexCoords.x * hexTileWidth) + (((int)hexCoords.y & 1) * hexTileWidth / 2);
	
		float yPos = hexCoords.y * 1.5f * hexTileRadius;

		return new Vector3(xPos, 0, yPos);
	}

	/// <summary>
	/// Moves the unit's logical position and claims the destination. The unit type then decides
	/// which extra tiles are claimed and recorded in lastClaimedNodes.
	/// </summary>
	public void MoveSelectedUnitTo(Vector2 newPos)
	{
		GameUnit unit = selectedUnit.GetComponent<GameUnit>();
		
		Vector2 prevPos =  unit.position;
		
		// The unit is moved before pathing, so occupancy checks now see it on the destination and
		// no longer on the start tile.
		unit.position = newPos;
		

		ClaimTile(newPos);

		// Spyware claims every Claimable, unoccupied tile along the path. The record skips path
		// index 0, but the claim loop starts at 0, so the vacated start tile can still be claimed
		// without being recorded.
		if(unit.unitType == GameUnitTypeEnum.Spyware)
		{
			GeneratePathTo(prevPos, newPos);
			unit.lastClaimedNodes = new List<Node>();
			
			for(int i = 1; i < currentPath.Count; i++)
			{
				
				if(BoardLayout[currentPath[i].y][currentPath[i].x] != HexTileTypeEnum.Claimable)
					continue;

					
				if(TileOccupiedBy(currentPath[i].x, currentPath[i].y) > 0)
					continue;
				
				unit.lastClaimedNodes.Add(currentPath[i]);
				
			}


			foreach(Node n in currentPath)
			{
				if(BoardLayout[n.y][n.x] != HexTileTypeEnum.Claimable)
					continue;

				if(TileOccupiedBy(n.x, n.y) > 0)
					continue;

				ClaimTile(n);
			}
			
			
		}
		else if(unit.unitType == GameUnitTypeEnum.Trojan)
		{
			// Trojan claims the ring within one step, which NodesWithinRadius returns without the
			// center. Every node in range is recorded, but occupied tiles are left unclaimed.
			List<Node> nodesToClaim = NodesWithinRadius(newPos, 1);

			unit.lastClaimedNodes = nodesToClaim;

			foreach(Node n in nodesToClaim)
			{
				if(TileOccupiedBy(n.x, n.y) > 0)
					continue;

				ClaimTile(n);
			}
		}
		else
		{
			// Other unit types record only the destination tile, which was already claimed above.
			unit.lastClaimedNodes = new List<Node> { pfGraph[(int)newPos.x, (int)newPos.y] };
		}

	
	}


	/// <summary>
	/// Places a unit directly with no pathing or claiming. Coordinates are clamped like the
	/// selector's, and both the logical and world positions are set.
	/// </summary>
	public void TeleportUnitTo(GameUnit unit, Vector2 newPos)
	{
		int x = (int)newPos.x;
		int y = (int)newPos.y;
		
		y = Mathf.Clamp(y, 0, BoardLayout.Length-1);
		x = Mathf.Clamp(x, 0, BoardLayout[y].Length-1);
		


		unit.position = new Vector2(x, y);

		unit.transform.position = HexPositionToWorldPosition(unit.position) + unitPlacementOnTile;
	}

	public List<Node> NodesWithinRadius(Node source, int radius)
	{
		return NodesWithinRadius(source.x, source.y, radius);
	}


	public List<Node> NodesWithinRadius(Vector2 source, int radius)
	{

		return NodesWithinRadius((int)source.x, (int)source.y, radius);
	}

	/// <summary>
	/// Dijkstra over the whole node grid with a linear scan for the closest node. It collects every
	/// node, other than the source, whose distance reaches at most radius at any relaxation.
	/// </summary>
	public List<Node> NodesWithinRadius(int sourceX, int sourceY, int radius)
	{
	
		List<Node> reachableNodes = new List<Node>();
		Dictionary<Node, float> dist = new Dictionary<Node, float>();
		List<Node> q = new List<Node>();
		
		
		
		Node src = pfGraph[sourceX, sourceY];
		
		dist[src] = 0;
		
		
		//Initialise the distances and frontier
		foreach( Node v in pfGraph)
		{
			if(v == null)
				continue;

			if(v != src)
			{
				dist[v] = Mathf.Infinity;
			}

			q.Add(v);
		}
		
		
		
		while(q.Count > 0)
		{
			Node u = null;
			
			//find the node in the frontier with the smallest dist
			foreach(Node v in q)
			{
				if(u == null || dist[v] < dist[u])
					u = v;
				
			}
			
			//closest node in q
			q.Remove(u);
			

			//find all neighbours of u
			foreach(Node v in u.neighbours)
			{
				
				float alt = dist[u] + CostToEnterTile(v.x, v.y);


				int occupier = TileOccupiedBy(v.x, v.y);
				

				
				//Check if the space is occupied by a unit of the current player, if so, add a massive distance
				//else the area must be occupied by a player of the inactive player. Allow unit to travel on ally tiles, but not beyond
				if(occupier == (int)gameManager.currentPlayer)
				{
					// Tiles held by the current player become unreachable and are never added to
					// the result.
					alt += Mathf.Infinity;
				}
				else if(occupier > 0)
				{
					//try to fit movement path onto enemy tiles, but not pass them
					if(alt <= radius)
					{
						// An enemy tile within range is pinned to exactly radius, so it is
						// included but anything past it costs more than radius. With radius 3, an
						// enemy at cost 2 gets 3, and its neighbours get 4.
						alt = radius;
					}
					else
					{
						alt += Mathf.Infinity;
					}
				}
				
				
				


				if(alt < dist[v])
				{
					dist[v] = alt;
				}
				
				// Relaxation can lower the source's entry, but the source is never added to the
				// result.
				if(v == src)
					continue;
				
				
				// Checked on every relaxation. The Contains test prevents duplicates when a node
				// is reached more than once.
				if(dist[v] <= radius)
				{
					if(!reachableNodes.Contains(v))
						reachableNodes.Add(v);
				}
			}
		}
		
		return reachableNodes;
	}

	/// <summary>
	/// Returns the owner of the first unit whose logical position matches, or 0 when no unit stands
	/// there.
	/// </summary>
	public int TileOccupiedBy(int x, int y)
	{

		foreach(GameUnit u in allUnits)
		{
			if(u.position.x == x && u.position.y == y)
			{
				return (int)u.owner;	
			}

		}

		return 0;


	}

	/// <summary>
	/// Dijkstra from src that stops as soon as dst becomes the closest node, then walks the prev
	/// links back into currentPath. currentPath is cleared first, so it stays null when no path is
	/// found.
	/// </summary>
	public void GeneratePathTo(Vector2 srcCoord, Vector2 dstCoords, bool noClip = false)
	{
		currentPath = null;
		
		Dictionary<Node, float> dist = new Dictionary<Node, float>();
		Dictionary<Node, Node> prev = new Dictionary<Node, Node>();
		
		List<Node> q = new List<Node>();
		
		
		
		// Both coordinates index pfGraph directly, so they must be inside the grid and on a
		// non-null cell.
		Node src = pfGraph[(int)srcCoord.x, (int)srcCoord.y];
		Node dst = pfGraph[(int)dstCoords.x, (int)dstCoords.y];
		
		dist[src] = 0;
		prev[src] = null;
		
		
		//Initialise the distances and frontier
		foreach( Node v in pfGraph)
		{

			if(v == null)
				continue;

			if(v != src)
			{
				dist[v] = Mathf.Infinity;
				prev[v] = null;
			}
			
			q.Add(v);
		}
		
		
		
		while(q.Count > 0)
		{
			Node u = null;
			
			//find the node in the frontier with the smallest dist
			foreach(Node v in q)
			{
				if(u == null || dist[v] < dist[u])
					u = v;
				
			}
			
			//closest node in q
			if(u == dst)
			{	
				break;
			}
			
			q.Remove(u);
			
			//find all neighbours of u
			foreach(Node v in u.neighbours)
			{
				
				// noClip uses Node.DistanceTo instead of the tile entry cost, so tiles that cannot
				// be entered are not penalised.
				float alt = dist[u] + (noClip ? u.DistanceTo(v) : CostToEnterTile(v.x, v.y));

				int occupier = TileOccupiedBy(v.x, v.y);

				// Tiles held by the current player, and enemy tiles other than the destination,
				// get a large penalty. An enemy unit can therefore be the end of a path but not a
				// stop along the way.
				if(occupier == (int)gameManager.currentPlayer || (occupier > 0 && v != dst) )
				{
					alt += 100000000f;
				}
				
				
				if(alt < dist[v])
				{
					dist[v] = alt;
					prev[v] = u;
				}
			}
		}
		
		
		// A null predecessor also happens when src equals dst, so a zero-length move produces no
		// path.
		if(prev[dst] == null)
		{
			Debug.Log("cannot find path");
			return;
		}

		// Nodes are inserted at the front while walking back from dst, so currentPath[0] is src
		// and the last entry is dst.
		currentPath = new List<Node>();
		
		Node p = dst;
		
		while(p != null)
		{
			currentPath.Insert(0,p);
			p = prev[p];
		}
	}



	public HexTile GetHexTile(Node n)
	{
		return GetHexTile(new Vector2(n.x, n.y));
	}

	/// <summary>
	/// A dictionary index lookup, so it throws for coordinates that have no tile.
	/// </summary>
	public HexTile GetHexTile(Vector2 pos)
	{
		return hexes[pos];
	}

	public HexTile GetHexTile(int x, int y)
	{
		return GetHexTile(new Vector2(x, y));
	}


	/// <summary>
	/// Undoes SelectUnit's highlighting. Fill returns to the claim-based color and the border to
	/// the claimable color.
	/// </summary>
	public void ClearSelectedUnit()
	{
		selectedUnit = null;
		

		if(selectedUnitMovementGraph != null)
		{
			RestoreFillColorOfNodes(selectedUnitMovementGraph);
			RestoreBorderColorOfNodes(selectedUnitMovementGraph);
			
		}
		
		selectedUnitMovementGraph = null;
		

	}
	
	/// <summary>
	/// Computes the unit's reachable tiles from its moveRadius and outlines them. The list is kept
	/// so ClearSelectedUnit can restore the same tiles.
	/// </summary>
	public void SelectUnit(GameUnit highlightedUnit)
	{
		selectedUnit = highlightedUnit.gameObject;
		selectedUnitMovementGraph = NodesWithinRadius(highlightedUnit.position, highlightedUnit.moveRadius);
		
		
		if(selectedUnitMovementGraph != null)
		{
			
			HighlightBorderColorOfNodes(selectedUnitMovementGraph, tileColorSelectableTileBorder);
		}
		

	}


	public void HighlightBorderColorOfNodes(List<Node> nodes, Color color)
	{
		foreach(Node n in nodes)
		{
			hexes[n.ToVector2()].SetBorderColor(color);
		
		}
	
	}

	public void RestoreBorderColorOfNodes(List<Node> nodes)
	{
		foreach(Node n in nodes)
		{
			RestoreNodeBorderColor(n);
		
		}
	
	}



	/// <summary>
	/// Every tile gets the claimable border color back, whatever its own type.
	/// </summary>
	void RestoreNodeBorderColor(Node n)
	{		
		hexes[n.ToVector2()].SetBorderColor(tileColorClaimableBorder);
	}


	public void RestoreFillColorOfNodes(List<Node> nodes)
	{
		foreach(Node n in nodes)
		{
			RestoreNodeFillColor(n);
			
		}
		
	}




	/// <summary>
	/// Fill is derived from claim state: clear when unclaimed, otherwise the owner's tint.
	/// </summary>
	public void RestoreNodeFillColor(Node n)
	{
		
		HexTile hex = hexes[n.ToVector2()];
		
		Color newColor = tileColorUnclaimedFill;
		
		if(hex.isClaimed)
		{
			newColor = hex.claimedBy == PlayerEnum.Player1 ? tileColorPlayerOneClaimedFill : tileColorPlayerTwoClaimedFill;
		}
		
		
		
		hex.SetFillColor(newColor);
	}


	public void HighlightFillColorOfNodes(List<Node> nodes, Color color)
	{
		foreach(Node n in nodes)
		{
			HighlightNodeFillColor(n, color);
			
		}
		
	}
	
	
	public void HighlightNodeFillColor(Node n, Color color)
	{

		hexes[n.ToVector2()].SetFillColor(color);
	}

	public void respawnUnit(GameUnit unit)
	{
		TeleportUnitTo(unit, unit.spawnPosition);
	}

	public void ClaimTile(Node n)
	{
		ClaimTile(n.ToVector2());
	}

	public void ClaimTile(int x, int y)
	{
		ClaimTile(new Vector2(x, y));
	}

	/// <summary>
	/// The middle row, then the middle column of that row. With 5 rows and a middle row of 7 cells,
	/// this returns node (3,2).
	/// </summary>
	public Node GetCenterNode()
	{
		int row = Mathf.FloorToInt(BoardLayout.Length/2f);
		int col = Mathf.FloorToInt(BoardLayout[row].Length/2f);
		
		return pfGraph[col,row];
	}

	/// <summary>
	/// Updates counts before changing the owner. Reclaiming a tile you already own changes nothing,
	/// and taking an enemy tile moves one from the inactive player to the current one. The colors
	/// are then refreshed from the new state.
	/// </summary>
	public void ClaimTile(Vector2 v)
	{
		HexTile h = GetHexTile(v);

		if(!h.isClaimed)
			claimedTileCounts[gameManager.currentPlayer]++;
		else if(h.isClaimed && h.claimedBy != gameManager.currentPlayer)
		{
			claimedTileCounts[gameManager.currentPlayer]++;
			claimedTileCounts[gameManager.inactivePlayer]--;
		}
		

		h.isClaimed = true;
		h.claimedBy = gameManager.currentPlayer;

		Node n = pfGraph[(int)v.x, (int)v.y];

		RestoreNodeFillColor(n);
		RestoreNodeBorderColor(n);
		

	}

	/// <summary>
	/// Returns a fraction from 0 to 1, not a percentage. For example, 6 of 24 claimable tiles gives
	/// 0.25.
	/// </summary>
	public float playerClaimedPct(PlayerEnum player)
	{
		return (float)claimedTileCounts[player]/(float)claimableTileCount;
	}






	/// <summary>
	/// Replaces the previous line with one LineRenderer segment per consecutive pair of path nodes,
	/// raised one unit above the board. It also overwrites currentPath, which movement and claiming
	/// read.
	/// </summary>
	public void DrawLine(Vector2 fromPos, Vector2 toPos)
	{
		ClearLine();

		GeneratePathTo(fromPos, toPos);

		if(currentPath == null)
			return;

		for(int i = 0; i < currentPath.Count-1; i++)
		{
			GameObject myLine = new GameObject();
			myLine.name = "LinePart" + i;
			myLine.transform.position = Vector3.zero;
			myLine.transform.parent = tileSelectorLine.transform;
			Vector3 from = HexPositionToWorldPosition(currentPath[i].ToVector2()) + new Vector3(0, 1, 0);
			Vector3 to = HexPositionToWorldPosition(currentPath[i+1].ToVector2()) + new Vector3(0, 1, 0);

			LineRenderer lr = myLine.AddComponent<LineRenderer>();

			lr.material = new Material(Shader.Find("Particles/Additive"));
			lr.SetColors(tileSelectorLineColor, tileSelectorLineColor);
			lr.SetWidth(tileSelectorLineWidth, tileSelectorLineWidth);
			lr.SetVertexCount(2);
			lr.SetPosition(0, from);
			lr.SetPosition(1, to);
		}
	}

	/// <summary>
	/// Destroys the segments in reverse so child indices stay valid.
	/// </summary>
	public void ClearLine()
	{
		for(int i = tileSelectorLine.transform.childCount - 1; i >= 0; i--)
		{
			Destroy(tileSelectorLine.transform.GetChild(i).gameObject);
		}
	}


	/// <summary>
	/// With no selected unit, this reports arrival so callers do not wait. Otherwise it uses a 0.1
	/// tolerance, matching the waypoint check.
	/// </summary>
	public bool IsSelectedUnitAtDestination()
	{

		if(selectedUnit == null)
			return true;

		float dist = Vector3.Distance(selectedUnit.transform.position, selectedUnitDestination);

		return dist <= 0.1f;
	}

	/// <summary>
	/// Intermediate waypoint state for MoveSelectedUnitToDestination. It is kept between calls so
	/// the unit finishes one hop before the next one starts.
	/// </summary>
	bool selectedUnitHasNextPosition;
	Vector3 selectedUnitNextPosition = Vector3.zero;


	/// <summary>
	/// Each call eases the unit toward its current waypoint. On reaching it, the next path node
	/// becomes the waypoint and the head of currentPath is dropped. When only the final node
	/// remains, currentPath is set to null.
	/// </summary>
	public void MoveSelectedUnitToDestination()
	{
		if(currentPath != null)
		{
			// The waypoint is always currentPath[1]. Index 0 is the node just left, and it is
			// removed right after.
			if(!selectedUnitHasNextPosition || Vector3.Distance(selectedUnit.transform.position, selectedUnitNextPosition) <= 0.1f)
			{
				selectedUnitNextPosition = HexPositionToWorldPosition(currentPath[1].ToVector2()) + unitPlacementOnTile;
				selectedUnitHasNextPosition = true;

				currentPath.RemoveAt(0);


				if(currentPath.Count == 1)
					currentPath = null;
			}
				

		}
		
		// Lerp with factor 10 × deltaTime covers a fixed fraction of the remaining distance each
		// frame, so motion slows near the waypoint instead of moving at constant speed.
		selectedUnit.transform.position = Vector3.Lerp(selectedUnit.transform.position, selectedUnitNextPosition, 10 * Time.deltaTime);

		// Snapping once within tolerance removes the remaining gap left by the easing and clears
		// the waypoint for the next move.
		if(IsSelectedUnitAtDestination())
		{
			selectedUnit.transform.position = selectedUnitDestination;
			selectedUnitHasNextPosition = false;
		}

	}

	/// <summary>
	/// Stores the final world target, raised by unitPlacementOnTile the same way units are placed
	/// on their tiles.
	/// </summary>
	public void SetSelectedUnitDestination(Vector2 dest)
	{
		selectedUnitDestination = HexPositionToWorldPosition(dest) + unitPlacementOnTile;
	}

}
