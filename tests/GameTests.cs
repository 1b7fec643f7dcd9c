/*
 * Drives the built scene through Scene.Step, as the start does with standard input, and checks the
 * terrain, the light texture, player movement and aim, the cameras, the ball, the cube, the FPS
 * text, quitting and the sibling rule tiles. xUnit makes a new instance for each test, so the
 * constructor's Scene.Build hands every test a clean scene. Frames are played with lines such as
 * "D x10" whose output is thrown away, and results are read back from transforms, bodies, the
 * animator and the tile maps.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Neighbor = UnityEngine.RuleTile.TilingRuleOutput.Neighbor;

// The game's scene, built and played as the start does; one class, so that the tests, which share
// the scene, run one after another.
public class GameTests
{
    /// <summary>
    /// Looked up after the build, so they belong to this test's scene only.
    /// </summary>
    private readonly GameObject player;
    private readonly Rigidbody2D body;
    private readonly ProceduralTiles terrain;

    public GameTests()
    {
        Scene.Build();
        player = GameObject.Find("Player");
        body = player.GetComponent<Rigidbody2D>();
        terrain = GameObject.Find("Terrain").GetComponent<ProceduralTiles>();
    }

    private static void Play(string line) => Scene.Step(line, TextWriter.Null);

    /// <summary>
    /// Compares hashes made in this run, the same way Report names the state.
    /// </summary>
    private bool Plays(string state) => player.GetComponent<Animator>().currentState == Animator.StringToHash(state);

    // Each column of the dirt map, top cell first.
    private string[] Columns() => Enumerable.Range(0, terrain.width)
        .Select(x => string.Concat(Enumerable.Range(0, terrain.height).Reverse().Select(y => Scene.Cell(terrain, x, y)))).ToArray();

    [Fact]
    public void DrawTilemapFillsTheDirtMapLightsItAndDeleteClearsBothMaps()
    {
        // A tile put on the grass map first, to show that drawing clears that map.
        terrain.GrassMap.SetTile(new Vector3Int(1, 1, 0), terrain.dirt);
        Play("click Terrain DrawTilemap");
        Assert.Null(terrain.GrassMap.GetTile(new Vector3Int(1, 1, 0)));
        Assert.Contains(Columns(), c => c.Contains('D'));
        Texture2D light = terrain.lightShaderMaterials[0].GetTexture("_LightTexture");
        // The material holds the very texture the terrain lit, not a copy.
        Assert.Same(terrain.texture, light);
        Assert.Equal(FilterMode.Point, light.filterMode);

        terrain.GrassMap.SetTile(new Vector3Int(1, 1, 0), terrain.dirt);
        Play("click Terrain Delete");
        Assert.Null(terrain.GrassMap.GetTile(new Vector3Int(1, 1, 0)));
        Assert.All(Columns(), c => Assert.Matches(@"^\.+$", c));
    }

    [Fact]
    public void EachNewSeedGivesColumnsOfAirThenThreeDirtThenCobblestoneWithCavesAndHills()
    {
        Play("click Terrain DrawTilemap");
        float seed = terrain.seed;
        Play("click Terrain DrawTilemap");
        Assert.NotEqual(seed, terrain.seed);
        string[] columns = Columns();
        // Each column from the top: air, then either three dirt cells (air may split them)
        // followed only by cobblestone or air, or at most two dirt cells and nothing else;
        // "..D.DD.CC.C" matches as ".." + "D." "D" "D." + "CC.C".
        Assert.All(columns, c => Assert.Matches(@"^\.+((D\.*){3}[C.]*|(D\.*){0,2})$", c));
        // Air below a column's first solid cell is a cave.
        Assert.Contains(columns, c => c.TrimStart('.').Contains('.'));
        // More than three distinct surface heights means the ground is hilly; a column with no
        // dirt counts as height -1.
        Assert.True(columns.Select(c => c.IndexOf('D')).Distinct().Count() > 3);
    }

    [Fact]
    public void LightIsBrightestInTheOpenAndDarkDeepInTheRock()
    {
        Play("click Terrain DrawTilemap");
        Texture2D light = terrain.texture;
        bool Open(int x, int y) => terrain.dirtTileMap.GetTile(new Vector3Int(x, y, 0)) == null;
        int dark = 0;
        // A margin of 5 keeps the 9 by 9 window, 4 cells each way, inside the map.
        for (int x = 5; x < terrain.width - 5; x++)
        {
            for (int y = 5; y < terrain.height - 5; y++)
            {
                bool deep = !Enumerable.Range(-4, 9).Any(dx => Enumerable.Range(-4, 9).Any(dy => Open(x + dx, y + dy)));
                if (Open(x, y))
                {
                    Assert.Equal(terrain.DegradeeColors[5], light.GetPixel(x, y));
                }
                else if (deep)
                {
                    Assert.Equal(terrain.DegradeeColors[0], light.GetPixel(x, y));
                    dark++;
                }
            }
        }
        Assert.True(dark > 0);
    }

    [Fact]
    public void WalkingRightMovesThePlayerAndStoppingPlaysIdle()
    {
        Play("D x10");
        Assert.True(player.transform.position.x > 0.5f);
        Assert.True(Plays("Walk"));
        // The key is let go for ten frames to stop, and a further frame must not move the player.
        Play("x10");
        float x = player.transform.position.x;
        Play("x1");
        Assert.Equal(x, player.transform.position.x);
        Assert.True(Plays("Idle"));
    }

    [Fact]
    public void WalkingAgainstTheAimPlaysReverseWalkAndTheAirTurnsWithAirAcceleration()
    {
        // The mouse is right of the 400-pixel centre while A walks left, so the player walks
        // against the aim.
        Play("A mouse=700,300 x3");
        Assert.True(Plays("ReverseWalk"));
        Play("x10");
        Play("Space");
        float x = player.transform.position.x;
        Play("D Space x5");
        // airAcceleration 20: 0.4, 0.8 ... 2.0 units a second over five steps of 0.02 s
        Assert.Equal(0.12f, player.transform.position.x - x, 4);
    }

    [Fact]
    public void JumpRisesThenFallsBackToRest()
    {
        Play("Space x5");
        Assert.True(Plays("JumpUp"));
        Assert.True(player.transform.position.y > 1.5f);
        // Holding Space on: the rise ends and the fall has begun by 50 frames.
        Play("Space x45");
        Assert.True(Plays("JumpDown"));
        Play("x60");
        // Rests with its centre one unit above the ground's top at 0.
        Assert.Equal(1f, player.transform.position.y, 4);
        Assert.True(Plays("Idle"));
    }

    [Fact]
    public void NoJumpInTheAirAndReleasingTheKeyHalvesTheRise()
    {
        // Starts in the air, where holding Space must not jump, so the body only falls.
        player.transform.position = new Vector3(0, 5);
        Play("Space x10");
        Assert.True(body.velocity.y < 0);
        Play("x60");
        Play("Space x3");
        float rise = body.velocity.y;
        Play("x1");
        // Expected: half the rise, less one step of gravity, 9.81 × 0.02 = 0.1962, because
        // FixedUpdate runs before the physics step.
        Assert.Equal(rise / 2 - Engine.Gravity * Time.fixedDeltaTime, body.velocity.y, 4);
    }

    [Fact]
    public void AimingBehindFlipsThePlayerAndTheBallAndTurnsTheHand()
    {
        // 300 pixels left of and 300 above the screen centre: behind the player and up, so the
        // hand turns to 45 degrees.
        Play("mouse=100,600");
        Assert.Equal(-1, player.transform.localScale.x);
        Assert.True(GameObject.Find("MetalBall").GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(45, GameObject.Find("Hand").transform.localRotation.eulerAngles.z, 3);
        Play("mouse=700,300");
        Assert.Equal(1, player.transform.localScale.x);
        Assert.False(GameObject.Find("MetalBall").GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void RepositionPutsTheDynamicPlayerHighAndItFallsBackToTheGround()
    {
        // Made kinematic first to show that reposition sets the body dynamic again.
        body.bodyType = RigidbodyType2D.Kinematic;
        Play("click Player reposition");
        Assert.Equal(new Vector3(50, 1000), player.transform.position);
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        // 800 frames give the fall from 1000 time to reach the ground.
        Play("x800");
        Assert.Equal(1f, player.transform.position.y, 4);
    }

    [Fact]
    public void TheCaptureCameraStandsAtTheMainCameraCutTowardZeroToThePixelGrid()
    {
        // Kinematic so the player stays where it is put.
        body.bodyType = RigidbodyType2D.Kinematic;
        // Both signs, to show the cut goes toward zero: 3.37 × 15 = 50.55 gives 50/15, and -3.37
        // gives -50/15, not -51/15.
        foreach (float at in new[] { 3.37f, -3.37f })
        {
            player.transform.position = new Vector3(at, at);
            Play("x1");
            Vector3 main = Camera.main.transform.position, capture = GameObject.Find("CaptureCamera").transform.position;
            // 600 pixels high: 15 pixels a unit
            Assert.Equal(Math.Truncate(main.x * 15) / 15, capture.x, 4);
            Assert.Equal(Math.Truncate(main.y * 15) / 15, capture.y, 4);
            Assert.Equal(-10, capture.z);
        }
    }

    [Fact]
    public void TheMetalBallMovesTowardTheHandAtItsSpeed()
    {
        Transform ball = GameObject.Find("MetalBall").transform, hand = GameObject.Find("Hand").transform;
        // One unit left of the hand: at speed 3 one frame of 0.02 s moves it 0.06 along x.
        ball.position = hand.position - new Vector3(1, 0);
        Play("x1");
        Assert.Equal(hand.position.x - 1 + 3 * Time.deltaTime, ball.position.x, 4);
        Assert.Equal(hand.position.y, ball.position.y, 4);
        Assert.Equal(1.5f, GameObject.Find("MetalBall").GetComponent<Animator>().speed);
    }

    [Fact]
    public void TheCubeTurnsAQuarterDegreeAFixedStep()
    {
        // Four fixed steps of a quarter degree give 1 degree.
        Play("x4");
        Assert.Equal(1, GameObject.Find("Cube").transform.localRotation.eulerAngles.z, 3);
    }

    [Fact]
    public void TheFpsTextFollowsTheFrameTime()
    {
        // 1 / 0.025 s = 40 frames a second.
        Time.deltaTime = 0.025f;
        Play("x1");
        Assert.Equal("FPS : 40", GameObject.Find("UI").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void ExitGameEndsTheLoop()
    {
        StringWriter output = new StringWriter();
        // Two frames, then ExitGame raises the quit flag, so Run never reads "x5" and only two
        // frame lines appear.
        Scene.Run(new StringReader("x2\nclick UI ExitGame\nx5\n"), output);
        Assert.Equal(2, output.ToString().Split('\n').Count(l => l.StartsWith("frame")));
    }

    [Fact]
    public void SiblingRuleTilesMatchTheirOwnGroupAsThisAndOthersAsNotThis()
    {
        // Dirt and cobblestone are both in the Terrain group, the pole in Poles, and a plain
        // RuleTile has no group at all.
        RuleTile pole = new ExampleSiblingRuleTile { siblingGroup = ExampleSiblingRuleTile.SiblingGroup.Poles };
        Assert.True(terrain.dirt.RuleMatch(Neighbor.This, terrain.cobbleStone));
        Assert.False(terrain.dirt.RuleMatch(Neighbor.NotThis, terrain.cobbleStone));
        Assert.False(terrain.dirt.RuleMatch(Neighbor.This, pole));
        Assert.True(terrain.dirt.RuleMatch(Neighbor.NotThis, pole));
        Assert.True(terrain.dirt.RuleMatch(Neighbor.NotThis, new RuleTile()));
    }

    [Fact]
    public void SiblingRuleTileLooksThroughOverridesAndLeavesOtherRulesToRuleTile()
    {
        // An override counts as its instance tile, here cobblestone, a sibling of dirt.
        Assert.True(terrain.dirt.RuleMatch(Neighbor.This, new RuleOverrideTile { m_InstanceTile = terrain.cobbleStone }));
        // Rule 3 is neither This nor NotThis, so RuleTile's default matches any neighbour.
        Assert.True(terrain.dirt.RuleMatch(3, new RuleTile()));
    }
}
