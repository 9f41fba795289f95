// The start: the host's part, which Unity's player and the scene files do. It builds the scenes the
// scripts load by name from the scripts' own classes, with placeholder art (blank sprites, named
// clips, a GUISkin), runs the stand-in's frame loop at 50 frames a second, feeds the mouse and keys
// from standard input, one command a line, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Fifty frames a second; the wait command divides seconds by this, so wait 1 runs 1 / 0.02 =
    /// 50 frames.
    /// </summary>
    const float FrameTime = 0.02f;
    static readonly GUISkin Skin = new GUISkin();
    public static string SceneName;

    public static void Main(string[] args)
    {
        Open(args.Length > 0 ? args[0] : "MainMenu");
        string line;
        // HasQuit is checked before each read, so after Application.Quit the host stops without
        // waiting for another line; end of input also stops it.
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
            Command(line);
    }

    /// <summary>
    /// Sets the screen and the user layers' names, registers the scene loader, loads the scene and
    /// runs its first frame.
    /// </summary>
    public static void Open(string sceneName)
    {
        // Open resets the screen to 1280 by 720 and names layers 8 to 10, which Body later looks
        // up by name for the wall, flowers and goal.
        Screen.width = 1280;
        Screen.height = 720;
        LayerMask.Names[8] = "Obstacles";
        LayerMask.Names[9] = "Pickups";
        LayerMask.Names[10] = "Goal";
        SceneManager.Loader = Build;
        SceneManager.LoadScene(sceneName);
        // LoadScene only records the name: the scene is built at the end of this first frame,
        // after any old objects are destroyed, and its behaviours get Awake, Start, Update and
        // OnGUI in the second frame.
        Engine.RunFrame(0);
        Engine.RunFrame(FrameTime);
    }

    /// <summary>Runs one command; each but show and preview runs one frame or more.</summary>
    public static void Command(string line)
    {
        // Empty entries are dropped, so a blank line has no first word and reaches case null,
        // running no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "move":
                // move takes world coordinates and turns them into screen pixels through the
                // camera: with the camera at (0, 0, -10), size 10 and a 1280 by 720 screen, world
                // (5, 0) becomes pixel (820, 360).
                Vector3 world = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                Input.mousePosition = Object.FindObjectOfType<Camera>().WorldToScreenPoint(world);
                break;
            case "press":
            case "release":
                // The button state holds until changed; GetMouseButtonDown is true only in the one
                // frame run after a press, since each frame ends by clearing it.
                Input.SetMouseButton(0, words[0] == "press");
                break;
            case "rclick":
                // The press is seen in this frame and the release in a second one, the frame every
                // command runs after the switch.
                Input.SetMouseButton(1, true);
                Engine.RunFrame(FrameTime);
                Input.SetMouseButton(1, false);
                break;
            case "ctrl":
                Input.SetKey(KeyCode.LeftControl, words[1] == "on");
                break;
            case "click":
                string text = line.Trim().Substring("click".Length).Trim();
                // Only the controls drawn in the last frame are searched, and the last match wins;
                // with no match the default tuple has null Text.
                var button = GUI.Controls.LastOrDefault(c => c.Kind == "Button" && c.Text == text);
                if (button.Text == null)
                {
                    Console.WriteLine("no button \"" + text + "\"");
                    return;
                }
                // GUI rects count y from the top and the mouse from the bottom: a centre at y 100
                // on a 720-pixel screen gives mouse y 620, which GUI.Button turns back into 100.
                Input.mousePosition = new Vector3(button.Rect.center.x, Screen.height - button.Rect.center.y, 0);
                Input.SetMouseButton(0, true);
                Engine.RunFrame(FrameTime);
                Input.SetMouseButton(0, false);
                break;
            case "wait":
                // Seconds become whole frames, so a time under 0.01 runs no frame at all.
                frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime);
                break;
            case "screen":
                Screen.width = int.Parse(words[1]);
                Screen.height = int.Parse(words[2]);
                break;
            case "show":
                Show();
                return;
            case "preview":
                Preview(words[1], words[2]);
                return;
            case null:
                return;
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
        for (int i = 0; i < frames; ++i)
            Engine.RunFrame(FrameTime);
    }

    /// <summary>
    /// Prints what the last frame left: the camera, the GUI controls recorded by its OnGUI calls,
    /// every active TextMesh and, in levels, the equations, the bee and samples of the curve.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("scene " + SceneName);
        Camera camera = Object.FindObjectOfType<Camera>();
        if (camera)
            Console.WriteLine("camera at " + camera.transform.position + " size " + camera.orthographicSize);
        foreach (var control in GUI.Controls)
            Console.WriteLine(control.Kind + " \"" + control.Text + "\"");
        foreach (TextMesh text in Object.FindObjectsOfType<TextMesh>())
            Console.WriteLine("text \"" + text.text + "\" at " + text.transform.position);
        EquationEval eval = EquationEval.Instance;
        if (eval)
        {
            // Build leaves FunctionX active only in the sandbox, so in numbered levels only Y(t)
            // is printed.
            foreach (UIFunction function in new[] { eval.FunctionX, eval.FunctionY })
                if (function && function.gameObject.activeInHierarchy)
                    Console.WriteLine(function.Title + " " + function.MakeExpression());
            Console.WriteLine("bee at " + eval.Bee.position);
            PrintCurve(eval.GetComponent<LineRenderer>());
        }
        // Find returns only active objects, so the drag line and the Hover and Slot markers are
        // printed only while the game keeps them active.
        LineRenderer drag = GameObject.Find("LineRenderer")?.GetComponent<LineRenderer>();
        if (drag)
            Console.WriteLine("drag line from " + drag.GetPosition(0) + " to " + drag.GetPosition(1));
        foreach (string marker in new[] { "Hover", "Slot" })
        {
            GameObject shown = GameObject.Find(marker);
            if (shown)
                Console.WriteLine(marker.ToLowerInvariant() + " at " + shown.transform.position);
        }
    }

    static void PrintCurve(LineRenderer line)
    {
        Console.Write("curve " + line.positionCount + " points");
        // Index i is labelled t = i / 100, so index 250 reads t = 2.5; indices at or past
        // positionCount are skipped, so a 300-point curve prints only 0 and 250.
        foreach (int i in new[] { 0, 250, 500, 750 }.Where(i => i < line.positionCount))
            Console.Write("; t = " + i / 100f + " at " + line.GetPosition(i));
        Console.WriteLine();
    }

    /// <summary>The editor's part: one Update of a CurvePreviz, sent as the editor sends it.</summary>
    static void Preview(string equationX, string equationY)
    {
        // No frame runs between building this object and destroying it, so the engine never calls
        // its Awake or Start; only the one Update sent below runs, with both equations already
        // set.
        GameObject preview = new GameObject("CurvePreviz");
        LineRenderer line = preview.AddComponent<LineRenderer>();
        CurvePreviz curve = preview.AddComponent<CurvePreviz>();
        curve.CurveEquationX = equationX;
        curve.CurveEquationY = equationY;
        curve.SendMessage("Update");
        PrintCurve(line);
        Object.Destroy(preview);
    }

    /// <summary>The scene loader: builds a scene by name, as a scene file would.</summary>
    static void Build(string sceneName)
    {
        int level = 0;
        // Accepted levels are Level_Sandbox, kept as level 0, and Level_01 to Level_10: the length
        // of 8 needs two digits, so Level_1 is refused.
        bool isLevel = sceneName == "Level_Sandbox" || sceneName.Length == 8 && sceneName.StartsWith("Level_") && int.TryParse(sceneName.Substring(6), out level) && level >= 1 && level <= 10;
        // An unknown name only prints a message; the old scene's objects are already destroyed by
        // then, so none remain and SceneName keeps the old name.
        if (sceneName != "MainMenu" && sceneName != "Ending" && !isLevel)
        {
            Console.WriteLine("there is no scene " + sceneName);
            return;
        }
        SceneName = sceneName;
        Camera camera = Make<Camera>("Main Camera", 0, 0);
        camera.transform.position = new Vector3(0, 0, -10);
        camera.orthographicSize = 10;
        if (sceneName == "MainMenu")
            Make<MainMenu>("MainMenu", 0, 0).MySkin = Skin;
        else if (sceneName == "Ending")
            Make<EndingMenu>("EndingMenu", 0, 0).MySkin = Skin;
        else
            Level(level);
    }

    /// <summary>Every level is the same; level 0 is the sandbox, with X(t) and no victory popup.</summary>
    static void Level(int level)
    {
        // Widths are in pixels at 100 pixels a unit, so 110 gives a sprite 1.1 units wide and 1
        // high; UIFunction blocks get this list, other blocks the next.
        List<Sprite> functionSprites = new List<Sprite> { Blank(110), Blank(100), Blank(65), Blank(100), Blank(40) };
        List<Sprite> valueSprites = new List<Sprite> { Blank(40), Blank(100), Blank(40) };
        // Prefabs stay out of play under an inactive object.
        GameObject templates = new GameObject("Templates");
        templates.SetActive(false);
        // The engine, Find and the physics queries all check activeInHierarchy, so these
        // templates, and the block templates put under them later, run no messages and are never
        // found or hit.
        SpriteRenderer sprite = Make<SpriteRenderer>("Sprite", 0, 0, templates.transform);
        sprite.gameObject.AddComponent<BoxCollider2D>();
        sprite.gameObject.AddComponent<SpriteForward>();
        TextMesh title = Make<TextMesh>("Title", 0, 0, templates.transform);
        title.gameObject.AddComponent<MeshRenderer>();

        T Block<T>(string name, string blockTitle, float x, float y, Transform parent = null) where T : UIValue, new()
        {
            T block = Make<T>(name, x, y, parent);
            block.Title = blockTitle;
            block.Template = sprite;
            block.TextTemplate = title;
            block.FunctionSprites = block is UIFunction ? functionSprites : valueSprites;
            if (block is UIFunction function)
                function.Childs = new List<UIValue>();
            return block;
        }
        // Palette blocks are made at (12, 8), where every grid sits, so their local position under
        // a grid starts at zero; IsRoot and MakeCopy are both set.
        UIValue Palette(string blockTitle, Transform grid)
        {
            UIValue block = Block<UIValue>(blockTitle, blockTitle, 12, 8, grid);
            block.IsRoot = block.MakeCopy = true;
            return block;
        }
        Transform Grid(string name, params string[] blockTitles)
        {
            GridPlacer grid = Make<GridPlacer>(name, 12, 8);
            grid.Offset = new Vector3(2, 1.5f, 0);
            foreach (string blockTitle in blockTitles)
                Palette(blockTitle, grid.transform);
            return grid.transform;
        }

        EquationEval eval = Make<EquationEval>("EquationEval", -10, 0);
        eval.gameObject.AddComponent<LineRenderer>();
        eval.gameObject.AddComponent<AudioSource>();
        eval.Bee = Make<BeeCollider>("Bee", -10, 0).transform;
        // Both function blocks start at (-16, -4); FunctionX is left active only for level 0, the
        // sandbox.
        eval.FunctionY = Block<UIFunction>("FunctionY", "Y(t) =", -16, -4);
        eval.FunctionX = Block<UIFunction>("FunctionX", "X(t) =", -16, -4);
        eval.FunctionY.IsRoot = eval.FunctionX.IsRoot = true;
        eval.FunctionX.gameObject.SetActive(level == 0);
        eval.ErrorTextY = Make<TextMesh>("ErrorTextY", -16, -2.5f);
        eval.ErrorTextX = Make<TextMesh>("ErrorTextX", -16, -1.5f);
        eval.ErrorTextY.gameObject.SetActive(false);
        eval.ErrorTextX.gameObject.SetActive(false);
        eval.FlowerText = Make<TextMesh>("FlowerText", -16, 8);
        eval.Crash = Clip("Crash");
        eval.Victoire = Clip("Victoire");
        eval.WrongVictoire = Clip("WrongVictoire");
        eval.PickupSound = new List<AudioClip> { Clip("PickupSound1"), Clip("PickupSound2") };
        eval.MySkin = Skin;
        if (level > 0)
        {
            Popup victory = Make<Popup>("VictoryPopup", 8, 4);
            victory.Title = "Victory";
            victory.Content = "Every flower gathered";
            victory.ButtonText = "Next level";
            victory.WorldPosition = victory.GoToNextLevel = true;
            // The name is built to pass Build's check: level 3 gives Level_04, level 9 gives
            // Level_10, and level 10 leads to Ending.
            victory.NextLevelName = level < 10 ? "Level_" + (level + 1).ToString("00") : "Ending";
            victory.gameObject.SetActive(false);
            eval.VictoryPopup = victory;
        }

        DragSystem drag = Make<DragSystem>("DragSystem", 0, 0);
        Make<LineRenderer>("LineRenderer", 0, 0, drag.transform);
        Make<Slot>("Slot", 0, 0, drag.transform);
        Make<SpriteRenderer>("Hover", 0, 0, drag.transform);
        drag.MouseCursor = Make("MouseCursor", 0, 0).transform;
        drag.CameraRange = Make("CameraRange", 0, 0).transform;
        drag.CameraRange.localScale = new Vector3(40, 30, 1);
        drag.FunctionTemplate = Block<UIFunction>("FunctionTemplate", "Empty", 0, 0, templates.transform);
        drag.ValueTemplate = Block<UIValue>("ValueTemplate", "Empty", 0, 0, templates.transform);

        Palette("Time", null).name = "ButtonTime";
        Grid("Grid1", "1", "2", "A", "B");
        Grid("Grid2", "+", "-", "*", "/");
        Transform grid3 = Grid("Grid3", "Sin", "Cos", "Sqrt", "Ln", "Abs", "Floor", "()");
        // This runs before PI and e are added, so only the seven function blocks of Grid3 get
        // SpawnFunction.
        foreach (Transform block in Enumerable.Range(0, grid3.childCount).Select(grid3.GetChild))
            block.GetComponent<UIValue>().SpawnFunction = true;
        Palette("PI", grid3);
        Palette("e", grid3);
        UIValue trash = Block<UIValue>("Trash", "Trash", 12, -8);
        trash.IsRoot = trash.IsGarbage = true;

        // A 1 by 8 wall centred at (0, -2) spans y -6 to 2; both flowers and the goal lie on the
        // line y = 4.
        Body<Obstacle>("Wall", 0, -2, 1, 8, "Obstacles");
        Body<Pickups>("Flower", -6, 4, 1, 1, "Pickups");
        Body<Pickups>("Flower", 2, 4, 1, 1, "Pickups");
        Body<Goal>("Goal", 8, 4, 1, 1, "Goal");

        Popup tutorial = Make<Popup>("Tutorial", 0, 0);
        tutorial.Content = "Drag blocks into Y(t) to draw the bee's path";
        tutorial.ButtonText = "Next";
        tutorial.NextPopup = Make<Popup>("Tutorial2", 0, 0);
        tutorial.NextPopup.Content = "Gather every flower, then reach the goal";
        tutorial.NextPopup.gameObject.SetActive(false);
    }

    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        // The parent is set before the position, so x and y stay world coordinates: a block made
        // at (12, 8) under a grid at (12, 8) gets local position zero.
        gameObject.transform.SetParent(parent);
        gameObject.transform.position = new Vector3(x, y, 0);
        return gameObject;
    }

    static T Make<T>(string name, float x, float y, Transform parent = null) where T : Component, new() =>
        Make(name, x, y, parent).AddComponent<T>();

    static T Body<T>(string name, float x, float y, float width, float height, string layer) where T : Component, new()
    {
        T body = Make<T>(name, x, y);
        body.gameObject.layer = LayerMask.NameToLayer(layer);
        body.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return body;
    }

    static Sprite Blank(int pixelWidth)
    {
        Texture2D texture = new Texture2D(pixelWidth, 100);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };
}
