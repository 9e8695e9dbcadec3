// The game's scenes in build order, each as the code that builds its objects with their fields set,
// in place of Unity's scene files. Clips and textures are blank placeholders named after their fields.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The array index is the scene's build number, so MainMenu is scene 0, the scene Program
    /// starts with. Each build action creates that scene's objects from nothing.
    /// </summary>
    public static readonly (string name, Action build)[] BuildOrder =
    {
        ("MainMenu", MainMenu),
        ("Instructions", Instructions),
        ("TestLevel", TestLevel),
    };

    /// <summary>
    /// A Transform-derived type among the components, such as RectTransform, becomes the object's
    /// transform. Setting the parent keeps the world position. A new object starts at the origin,
    /// so a child of a parent at (2, 0, 0) gets the local position (-2, 0, 0).
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, params Type[] components)
    {
        var gameObject = new GameObject(name, components);
        if (parent != null) gameObject.transform.parent = parent.transform;
        return gameObject;
    }

    static Text Label(string name, string text, GameObject parent)
    {
        // The RectTransform is created first, so the Text sits on a UI transform. Render later
        // prints the label under its object name, for example "Title: Malware, Spyware & Trojans".
        var label = Make(name, parent, typeof(RectTransform)).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, string label, UnityAction onClick, GameObject parent)
    {
        // The caption is a child Text named after the button plus "Label". The New Game button
        // therefore shows in Render's output as "NewGameLabel: New Game".
        var button = Make(name, parent, typeof(RectTransform)).AddComponent<Button>();
        Label(name + "Label", label, button.gameObject);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// GetFields with no flags returns only public fields, so only public AudioClip fields get a
    /// clip. Each clip is named after its field. That name is what AudioSource.Play records and
    /// what Program prints after "sound:".
    /// </summary>
    static void PlaceholderClips(MonoBehaviour script)
    {
        foreach (var field in script.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(script, new AudioClip { name = field.Name });
    }

    static SoundManager Sound()
    {
        // Both AudioSource components go on one object, and GetComponentsInChildren returns them
        // in the order they were added. The first becomes efxSource and the second musicSource.
        var gameObject = Make("SoundManager", null, typeof(AudioSource), typeof(AudioSource));
        var sources = gameObject.GetComponentsInChildren<AudioSource>();
        var sound = gameObject.AddComponent<SoundManager>();
        sound.efxSource = sources[0];
        sound.musicSource = sources[1];
        return sound;
    }

    static void MainMenu()
    {
        var sound = Sound();
        // AddComponent runs Awake at once on an active object, so soundManager and the fields set
        // below are assigned only after that Awake has run. The same holds in the other scenes.
        var menu = Make("MainMenuManager").AddComponent<MainMenuManager>();
        menu.soundManager = sound;
        PlaceholderClips(menu);
        var canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas));
        Label("Title", "Malware, Spyware & Trojans", canvas).gameObject.AddComponent<FadeInFadeOut>();
        menu.MenuItems = new[]
        {
            MakeButton("NewGame", "New Game", menu.NewGame, canvas),
            MakeButton("Instructions", "Instructions", menu.ShowInstructions, canvas),
            MakeButton("Exit", "Exit", menu.Exit, canvas),
        };
    }

    static void Instructions()
    {
        var sound = Sound();
        var instructions = Make("InstructionsController").AddComponent<InstructionsController>();
        instructions.soundManager = sound;
        PlaceholderClips(instructions);
        var canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas));
        instructions.Slides = new[]
        {
            "Two players take turns of two moves. Pick a unit with the arrows, select it with Return, pick a tile and move with Return.",
            "Malware claims the tile it lands on, Spyware every tile of its path, Trojan its tile and the tiles around it.",
            "Land on an enemy to take the tiles it last claimed and send it home. Hold the target territory to win.",
        }.Select((text, i) =>
        {
            // Label gives each slide a RectTransform, so the cast below holds. Only Slide1 starts
            // active, and FindObjectsOfType skips inactive objects, so Render prints Slide1 alone
            // at first.
            var slide = Label("Slide" + (i + 1), text, canvas);
            slide.gameObject.SetActive(i == 0);
            return (RectTransform)slide.transform;
        }).ToArray();
    }

    static void TestLevel()
    {
        // Camera.main returns the first active Camera, which is this one.
        Make("Main Camera", null, typeof(Camera));
        var sound = Sound();
        var board = Make("GameBoard").AddComponent<GameBoard>();
        var ui = Make("UIController").AddComponent<UIController>();
        var manager = Make("GameManager").AddComponent<GameManager>();

        // Prefabs sit under an inactive holder, as assets do in Unity: only their clones run.
        var assets = Make("Assets");
        // The holder is deactivated before anything is put under it, so the behaviours of the
        // prefabs and effects are never woken. Instantiate wakes only their clones, which are root
        // objects.
        assets.SetActive(false);

        board.gameManager = manager;
        board.hexContainer = Make("Hexes");
        board.playerOneUnitContainer = Make("PlayerOneUnits");
        board.playerTwoUnitContainer = Make("PlayerTwoUnits");
        // Material(Shader) names the material after its shader, so both materials are named
        // "Standard". They differ only in the colour taken from the board's own colour fields.
        board.playerOneMaterial = new Material(Shader.Find("Standard")) { color = board.playerOneColor };
        board.playerTwoMaterial = new Material(Shader.Find("Standard")) { color = board.playerTwoColor };
        // UnitPrefab gives Spyware a move radius of 2 and the other two units a radius of 1.
        board.unitPrefabs = new[]
        {
            UnitPrefab(assets, GameUnitTypeEnum.Malware, 1, "Claims the tile it lands on"),
            UnitPrefab(assets, GameUnitTypeEnum.Spyware, 2, "Claims every free tile of its path"),
            UnitPrefab(assets, GameUnitTypeEnum.Trojan, 1, "Claims its tile and the free tiles around it"),
        };

        manager.gameBoard = board;
        manager.uiController = ui;
        manager.soundManager = sound;
        PlaceholderClips(manager);
        // Every public GameManager field whose name begins with vfx gets an empty prefab under the
        // inactive holder. Each such field must therefore be able to hold a GameObject, or
        // SetValue throws. The prefab's AutoDestroyObject gets a timeBeforeDestroy of 1.
        foreach (var field in typeof(GameManager).GetFields().Where(f => f.Name.StartsWith("vfx")))
        {
            var vfx = Make(field.Name, assets);
            vfx.AddComponent<AutoDestroyObject>().timeBeforeDestroy = 1;
            field.SetValue(manager, vfx);
        }

        ui.gameManager = manager;
        ui.landControlBarTexture = new Texture { name = "landControlBarTexture" };
        var canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas));
        // The game-over canvas is a root object separate from the main canvas, and the loop below
        // puts every uiGameOver field under it.
        ui.uiGameOverCanvas = Make("uiGameOverCanvas", null, typeof(RectTransform)).AddComponent<Canvas>();
        // Only the fields listed here get text. Every other Text starts empty, and Render skips
        // empty texts.
        var texts = new Dictionary<string, string>
        {
            ["uiPauseScreen"] = "Paused",
            ["uiPlayerOneTurnTransition"] = "Player 1's turn",
            ["uiPlayerTwoTurnTransition"] = "Player 2's turn",
            ["uiPlayerOneUnoHoldText"] = "Hold on to win!",
            ["uiPlayerTwoUnoHoldText"] = "Hold on to win!",
        };
        // Every Button field the loop reaches must have an entry here, or the indexer throws
        // KeyNotFoundException. uiGameOverSelectedBtn is filtered out of the loop.
        var onClick = new Dictionary<string, (string, UnityAction)>
        {
            ["uiGameOverNewGameBtn"] = ("New Game", manager.NewGame),
            ["uiGameOverMainMenuBtn"] = ("Main Menu", manager.GoToMainMenu),
        };
        // Every UI field, in the order UIController declares them: the game-over objects on the
        // game-over canvas, each unit info text on its pane, the rest on the canvas.
        foreach (var field in typeof(UIController).GetFields().Where(f => f.GetValue(ui) == null && f.Name != "uiGameOverSelectedBtn"))
        {
            // The null filter skips fields already set above, such as uiGameOverCanvas and
            // landControlBarTexture, and also every value-type field, whose boxed value is never
            // null. A field whose pane is still null falls back to the canvas on the next line.
            // That includes the pane itself, because uiPlayerOneUnitInfoPane starts with
            // uiPlayerOneUnitInfo.
            var parent = field.Name.StartsWith("uiGameOver") ? ui.uiGameOverCanvas.gameObject
                : field.Name.StartsWith("uiPlayerOneUnitInfo") ? ui.uiPlayerOneUnitInfoPane
                : field.Name.StartsWith("uiPlayerTwoUnitInfo") ? ui.uiPlayerTwoUnitInfoPane : null;
            parent = parent ?? canvas;
            // A GameObject field gets a Text only when texts has an entry for it, so uiPauseScreen
            // shows "Paused" while the other panes stay bare. Text, Image and Button fields get
            // the matching component. Fields of any other type stay null.
            if (field.FieldType == typeof(GameObject))
            {
                var gameObject = Make(field.Name, parent, typeof(RectTransform));
                if (texts.ContainsKey(field.Name)) gameObject.AddComponent<Text>().text = texts[field.Name];
                field.SetValue(ui, gameObject);
            }
            else if (field.FieldType == typeof(Text))
                field.SetValue(ui, Label(field.Name, texts.GetValueOrDefault(field.Name, ""), parent));
            else if (field.FieldType == typeof(Image))
                field.SetValue(ui, Make(field.Name, parent, typeof(RectTransform)).AddComponent<Image>());
            else if (field.FieldType == typeof(Button))
                field.SetValue(ui, MakeButton(field.Name, onClick[field.Name].Item1, onClick[field.Name].Item2, parent));
        }
        // Make created the pause screen active, so it is hidden here. Without this, Render would
        // list "uiPauseScreen: Paused" from the first frame.
        ui.uiPauseScreen.SetActive(false);
    }

    static GameObject UnitPrefab(GameObject assets, GameUnitTypeEnum type, int moveRadius, string claim)
    {
        // The MeshFilter holds no mesh, so Renderer.bounds of each clone is a zero-size box at its
        // position. The single Standard material makes renderer.material non-null.
        var prefab = Make(type.ToString(), assets, typeof(MeshFilter), typeof(MeshRenderer));
        prefab.GetComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")) };
        var unit = prefab.AddComponent<GameUnit>();
        unit.unitType = type;
        unit.unitName = type.ToString();
        // For Spyware this gives "Spyware, range 2".
        unit.unitDescription = type + ", range " + moveRadius;
        unit.unitClaim = claim;
        unit.moveRadius = moveRadius;
        return prefab;
    }
}
