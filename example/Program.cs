// The start: it plays Unity's part on the stand-in of stubs/. It builds the game's scene in code, as the
// scene file would, and runs the frames, the keys held and the mouse read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;

// Sets the invariant culture so that float.Parse reads the parts of "mouse=700,300" and vectors
// print with a point whatever the machine's locale, then hands standard input and output to
// Scene.Run. Scene.Build wipes the shared static state of the stubs (scene list, held keys, mouse,
// time step, quit flag, frame count) and rebuilds every object, filling each script's fields by
// reflection. Scene.Step then takes one line: a click calls a public method on an object's script,
// map prints the dirt map, and anything else sets keys and mouse and runs frames with a report
// after each. Build must come before Step, which looks up Terrain, Player and the other objects by
// name.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scene.Run(Console.In, Console.Out);

public static class Scene
{
    /// <summary>
    /// Animator state names that Report can print; the player's currentState is matched by hashing
    /// each name, and a state not in this list prints as "-".
    /// </summary>
    private static readonly string[] states = { "Idle", "Walk", "ReverseWalk", "JumpUp", "JumpMax", "JumpDown" };
    /// <summary>
    /// Count of reported frames, reset by Build and raised before each report, so the first report
    /// says frame 1.
    /// </summary>
    private static int frame;

    // Runs the scene a line of input at a time, until the input ends or the game quits.
    public static void Run(TextReader input, TextWriter output)
    {
        Build();
        string line;
        // Quit is checked before each read, so once a script calls Application.Quit the lines
        // still waiting are never read.
        while (!Application.quitting && (line = input.ReadLine()) != null)
        {
            Step(line, output);
        }
    }

    public static void Build()
    {
        // The scene list and the Input, Time and Application fields are static, so each build
        // clears them first; the tests rebuild for every case and rely on this.
        GameObject.scene.Clear();
        Input.held.Clear();
        // The middle of the 800 by 600 camera, so the mouse starts on the camera's own position.
        Input.mousePosition = new Vector3(400, 300);
        Time.deltaTime = Time.fixedDeltaTime = 0.02f;
        Application.quitting = false;
        frame = 0;

        // Layer 8 so that the mask 1 << 8 = 256 given to layerForJump selects this box alone.
        // Centred at (50, -1) and 400 by 2, its top lies at y = 0 from x = -150 to 250.
        GameObject ground = new GameObject("Ground") { layer = 8 };
        ground.transform.position = new Vector3(50, -1);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(400, 2);

        GameObject player = new GameObject("Player");
        // With height 2 at y = 1 the player's bottom sits on the ground's top at 0, where the
        // physics step rests it.
        player.transform.position = new Vector3(0, 1);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        player.AddComponent<Animator>();
        GameObject mainCamera = Child("Main Camera", player, new Vector3(0, 0, -10));
        mainCamera.tag = "MainCamera";
        Camera camera = mainCamera.AddComponent<Camera>();
        // With orthographicSize 5 the view is 10 units over 600 pixels, so ScreenToWorldPoint
        // moves 1/60 unit per pixel away from the camera's position.
        camera.pixelWidth = 800;
        camera.pixelHeight = 600;
        camera.orthographicSize = 5;
        GameObject hand = Child("Hand", player, new Vector3(0.4f, 0.3f));

        GameObject ball = new GameObject("MetalBall");
        SpriteRenderer ballSprite = ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<Animator>();
        // Load sets fields by name, private ones included; a name the script lacks makes GetField
        // give null and the build throws.
        Load(ball.AddComponent<MetalBallScript>(), ("trackPoint", hand.transform), ("speed", 3f), ("speedAnimation", 1.5f));

        // The player object was made before the ball, so each frame PlayerScript runs before
        // MetalBallScript: scripts run in the order objects were made, then the order components
        // were added.
        Load(player.AddComponent<PlayerScript>(), ("JumpKeyCode", KeyCode.Space), ("speed", 5f), ("walkAcceleration", 50f),
            ("groundDeceleration", 70f), ("airAcceleration", 20f), ("airDeceleration", 10f), ("jumpHeight", 8f),
            ("extendRayCast", 0.1f), ("layerForJump", (LayerMask)(1 << ground.layer)), ("equipped", true),
            ("staticFrontArm", Child("FrontArm", player, new Vector3(0.2f, 0.3f))), ("staticBackArm", Child("BackArm", player, new Vector3(-0.2f, 0.3f))),
            ("head", Child("Head", player, new Vector3(0, 0.7f))), ("handObject", hand), ("MetalBall", ballSprite));

        GameObject capture = new GameObject("CaptureCamera");
        capture.transform.position = new Vector3(0, 0, -10);
        // This camera is not tagged MainCamera, so Camera.main still finds the player's camera;
        // its pixel and orthographic sizes stay zero.
        capture.AddComponent<CameraScript>().captureCam = capture.AddComponent<Camera>();

        new GameObject("Cube").AddComponent<animatorCube>();

        ProceduralTiles terrain = new GameObject("Terrain").AddComponent<ProceduralTiles>();
        terrain.dirtTileMap = new GameObject("DirtMap").AddComponent<Tilemap>();
        terrain.GrassMap = new GameObject("GrassMap").AddComponent<Tilemap>();
        // Each public RuleTile field gets its own instance in the Terrain group: Cell tells dirt
        // from cobblestone by reference, while the rule match treats them as siblings.
        foreach (var field in typeof(ProceduralTiles).GetFields().Where(f => f.FieldType == typeof(RuleTile)))
        {
            field.SetValue(terrain, new ExampleSiblingRuleTile { siblingGroup = ExampleSiblingRuleTile.SiblingGroup.Terrain });
        }
        terrain.width = 100;
        terrain.height = 60;
        terrain.TerrainHeight = 30;
        terrain.minHeight = 0;
        terrain.maxHeight = 25;
        terrain.frequency = 0.05f;
        terrain.minAmplitude = 5;
        terrain.maxAmplitude = 15;
        terrain.divisionForContinentalness = 40;
        terrain.octaves = 4;
        terrain.lacunarity = 2;
        terrain.persistence = 0.5f;
        terrain.caveFrequency = 0.1f;
        terrain.caveAmplitude = 0.35f;
        terrain.lightShaderMaterials = new List<Material> { new Material() };
        // Six greys from black to white in steps of 0.2.
        terrain.DegradeeColors = Enumerable.Range(0, 6).Select(i => new Color(i / 5f, i / 5f, i / 5f)).ToList();

        GameObject ui = new GameObject("UI");
        Load(ui.AddComponent<SceneControlls>(), ("fpsText", ui.AddComponent<TextMeshProUGUI>()));
    }

    private static GameObject Child(string name, GameObject parent, Vector3 offset)
    {
        GameObject child = new GameObject(name);
        // The position is set before the parent, and the parent setter keeps the world position,
        // so the child ends up holding its offset and follows the parent.
        child.transform.position = parent.transform.position + offset;
        child.transform.parent = parent.transform;
        return child;
    }

    private static void Load(MonoBehaviour script, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            Engine.SetField(script, field, value);
        }
    }

    // One line of input: "click OBJECT METHOD", "map", or a frame such as "D Space mouse=700,300 x30".
    public static void Step(string line, TextWriter output)
    {
        // A blank line gives no words and so runs one frame with no keys held.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        ProceduralTiles terrain = GameObject.Find("Terrain").GetComponent<ProceduralTiles>();
        if (words.Length == 3 && words[0] == "click")
        {
            // Only the first script on the object is searched, and only for a public method,
            // called with no arguments.
            MonoBehaviour script = GameObject.Find(words[1])?.GetComponent<MonoBehaviour>();
            var method = script?.GetType().GetMethod(words[2]);
            if (method == null)
            {
                output.WriteLine("no " + words[2] + " on " + words[1]);
                return;
            }
            // Start runs first, as it would in Unity before any input reaches a script.
            Engine.StartScripts();
            method.Invoke(script, null);
            return;
        }
        if (words.Length == 1 && words[0] == "map")
        {
            // Highest row first, so the printout has the sky on top.
            for (int y = terrain.height - 1; y >= 0; y--)
            {
                output.WriteLine(string.Concat(Enumerable.Range(0, terrain.width).Select(x => Cell(terrain, x, y))));
            }
            return;
        }
        int times = 1;
        // Keys are held only for the frames of the line that names them; the mouse, by contrast,
        // keeps its last position.
        Input.held.Clear();
        foreach (string word in words)
        {
            if (word.StartsWith("mouse="))
            {
                float[] xy = word.Substring(6).Split(',').Select(float.Parse).ToArray();
                Input.mousePosition = new Vector3(xy[0], xy[1]);
            }
            else if (word[0] == 'x' && int.TryParse(word.Substring(1), out int count))
            {
                times = count;
            }
            else if (Enum.TryParse(word, out KeyCode key))
            {
                Input.held.Add(key);
            }
            else
            {
                // An unknown word ends the line before any frame runs.
                output.WriteLine("unknown: " + word);
                return;
            }
        }
        // Stops early if a script quits partway through the count.
        for (int i = 0; i < times && !Application.quitting; i++)
        {
            Engine.Frame();
            output.WriteLine(Report(terrain));
        }
    }

    // A cell of the dirt map: '.' air, 'D' dirt, 'C' cobblestone.
    public static char Cell(ProceduralTiles terrain, int x, int y)
    {
        TileBase tile = terrain.dirtTileMap.GetTile(new Vector3Int(x, y, 0));
        // '?' stands for any tile that is neither the dirt nor the cobblestone instance.
        return tile == null ? '.' : tile == terrain.dirt ? 'D' : tile == terrain.cobbleStone ? 'C' : '?';
    }

    private static string Report(ProceduralTiles terrain)
    {
        GameObject player = GameObject.Find("Player");
        int state = player.GetComponent<Animator>().currentState;
        // Counts every non-air cell of the whole map on each report.
        int tiles = 0;
        for (int x = 0; x < terrain.width; x++)
        {
            for (int y = 0; y < terrain.height; y++)
            {
                tiles += Cell(terrain, x, y) == '.' ? 0 : 1;
            }
        }
        return $"frame {++frame} player {player.transform.position} v {player.GetComponent<Rigidbody2D>().velocity}"
            + $" {states.FirstOrDefault(s => Animator.StringToHash(s) == state) ?? "-"} scale {player.transform.localScale.x}"
            + $" hand {GameObject.Find("Hand").transform.localRotation.eulerAngles.z:0.0} capture {GameObject.Find("CaptureCamera").transform.position}"
            + $" ball {GameObject.Find("MetalBall").transform.position} cube {GameObject.Find("Cube").transform.localRotation.eulerAngles.z:0.00}"
            + $" {GameObject.Find("UI").GetComponent<TextMeshProUGUI>().text} tiles {tiles}";
    }
}
