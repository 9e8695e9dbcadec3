/*
 * Runs a draft before the match. Players alternate, starting with player one, moving a cursor
 * along the UnitSelectorUnits row and submitting to add that unit's type to their own pick list.
 * After each pick both players' holder slots are rebuilt and the turn passes. The cursor index is
 * shared, so the next player starts where the last one stopped. When player two has five picks,
 * input stops and the level loads by name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnitSelectionManager : MonoBehaviour {

  /// <summary>
  /// The highlighted selector unit is placed at the FORWARD z and all others at the NORMAL z,
  /// together with a colour tint.
  /// </summary>
  private const float UNIT_SELECTOR_FORWARD_Z = -25f;
  private const float UNIT_SELECTOR_NORMAL_Z = -20f;

  private PlayerEnum currentPlayer;
  private int currentUnitIndex;
  public GameObject SelectYourUnitsText;
  private bool AllUnitsSelected;
  public GameObject[] UnitSelectorUnits;
  public GameObject[] UnitPrefabs;
  public GameObject[] PlayerOneUnits;
  public GameObject[] PlayerTwoUnits;
  public GameObject EmptyUnit;

  public Color SelectedUnitColor;

  private List<GameUnitTypeEnum> playerOneUnitsSelected = new List<GameUnitTypeEnum>();
  private List<GameUnitTypeEnum> playerTwoUnitsSelected = new List<GameUnitTypeEnum>();

	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
    currentPlayer = PlayerEnum.Player1;
    InputHelper.ThrottleInput = true;

    playerOneUnitsSelected.Clear ();
    playerTwoUnitsSelected.Clear ();

    UpdateSelectedUnits ();
    UpdateUnitSelector ();
	}

  // Update is called once per frame
  void Update () {
    HandleInput ();
  }

  void NextUnit() {
    // The index is clamped, not wrapped: with three selector units, pressing right at index 2
    // leaves it at 2.
    currentUnitIndex = Mathf.Clamp (currentUnitIndex + 1, 0, UnitSelectorUnits.Length - 1);

    UpdateUnitSelector ();
  }

  void PreviousUnit() {
    currentUnitIndex = Mathf.Clamp (currentUnitIndex - 1, 0, UnitSelectorUnits.Length - 1);

    UpdateUnitSelector ();
  }

  void UpdateUnitSelector() {
    for(int i = 0; i < UnitSelectorUnits.Length; i++) {
      GameObject unit = UnitSelectorUnits [i];
      unit.transform.position = new Vector3 (unit.transform.position.x, unit.transform.position.y, i == currentUnitIndex ? UNIT_SELECTOR_FORWARD_Z : UNIT_SELECTOR_NORMAL_Z);

      Renderer renderer = unit.GetComponent<Renderer>();
      if (renderer) {
        renderer.material.color = i == currentUnitIndex ? SelectedUnitColor : Color.white;
      }
    }
  }

  void HandleInput() {
    if (AllUnitsSelected) {
      return;
    }

    // Left wins if both directions read true in one frame; submit is checked in the same frame,
    // after any move.
    if (InputHelper.GetLeftDirection ((int)currentPlayer)) {
      PreviousUnit ();
    } else if (InputHelper.GetRightDirection ((int)currentPlayer)) {
      NextUnit ();
    } 

    if (InputHelper.GetSubmitButton ((int)currentPlayer)) {
      if (currentPlayer == PlayerEnum.Player1) {
        playerOneUnitsSelected.Add (UnitSelectorUnits [currentUnitIndex].GetComponent<GameUnit> ().unitType);  
      } else {
        playerTwoUnitsSelected.Add (UnitSelectorUnits [currentUnitIndex].GetComponent<GameUnit> ().unitType);  
      }

      UpdateSelectedUnits ();
      TogglePlayer ();

      // Picks alternate starting with player one, so player two reaching five means both have
      // five, after ten submits.
      if (playerTwoUnitsSelected.Count == 5) {
        FinaliseUnitSelection ();
      }
    }
  }

  void FinaliseUnitSelection() {
    // This flag makes HandleInput return at once, so no picks are taken while the level loads.
    AllUnitsSelected = true;
    SelectYourUnitsText.GetComponent<Text>().text = "Both Teams Selected!\n\nPrepare For Battle!";
    Application.LoadLevel ("TestLevel");
  }

  void UpdateSelectedUnits() {
    UpdatePlayerSelectedUnits (PlayerOneUnits, playerOneUnitsSelected);
    UpdatePlayerSelectedUnits (PlayerTwoUnits, playerTwoUnitsSelected);
  }

  void UpdatePlayerSelectedUnits(GameObject[] playerUnitHolders, List<GameUnitTypeEnum> selectedUnits) {
    for (int i = 0; i < playerUnitHolders.Length; i++) {
      if (selectedUnits.Count <= i) {
        // An empty slot gets a placeholder only if it has no child yet, so repeated refreshes
        // don't stack placeholders.
        if (playerUnitHolders [i].transform.childCount == 0) {
          CreateChildObject (EmptyUnit, playerUnitHolders [i].transform);
        }
      } else {
        GameObject unitPrefab = null;
        foreach (GameObject prefab in UnitPrefabs) {
          if (prefab.GetComponent<GameUnit> ().unitType == selectedUnits [i]) {
            unitPrefab = prefab;
            break;
          }
        }

        // Filled slots are rebuilt on every refresh: old children are destroyed from last to
        // first, and the first prefab with a matching unitType is instantiated, or EmptyUnit if
        // none matches.
        if (playerUnitHolders [i].transform.childCount > 0) {
          for (int j = playerUnitHolders [i].transform.childCount - 1; j >= 0; j--) {
            Destroy (playerUnitHolders [i].transform.GetChild (j).gameObject);
          }
        }

        if (unitPrefab) {
          CreateChildObject (unitPrefab, playerUnitHolders [i].transform);
        } else {
          CreateChildObject (EmptyUnit, playerUnitHolders [i].transform);
        }
      }
    }
  }

  void CreateChildObject(GameObject prefab, Transform parent) {
    GameObject newObject = Instantiate (prefab, Vector3.zero, Quaternion.identity) as GameObject;

    // Setting parent keeps the world position, so localPosition is reset afterwards to put the
    // child at the holder's origin.
    newObject.transform.parent = parent;
    newObject.transform.localPosition = Vector3.zero;
  }

  void TogglePlayer() {
    currentPlayer = currentPlayer == PlayerEnum.Player1 ? PlayerEnum.Player2 : PlayerEnum.Player1;
  }
}
