/*
 * Xunit tests that drive the game through Engine and Program, with standard output captured so
 * played sounds and script exceptions can be read back. Each test opens a scene itself and then
 * taps, steps or waits. It checks scene changes, kept objects, board contents, block groups and
 * their icon tiers, refills and crates. Played drains the captured output, and Dispose restores
 * the console and fails the test if any exception was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, so the tests run one at a time, each from a fresh scene load.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    /// <summary>
    /// Xunit builds a new instance for each test, so output is redirected and the builders
    /// registered afresh every time.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(output);
        Scenes.Register();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Engine.Call prints a caught script exception as its type name and message, which this
        // check finds.
        Assert.DoesNotContain("Exception", output.ToString());
    }

    static void Open(string scene)
    {
        Engine.Open(scene);
        // The extra Step runs each script's Start and lets any falling settle before the test
        // looks at the board.
        Program.Step();
    }

    static void Tap(int row, int column)
    {
        Program.Step(Program.Cell(row, column));
    }

    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>The names of the sounds played since the last call.</summary>
    List<string> Played()
    {
        // Seven characters is the length of "sound: "; Trim drops a trailing carriage return.
        var sounds = output.ToString().Split('\n').Where(line => line.StartsWith("sound: ")).Select(line => line.Substring(7).Trim()).ToList();
        output.GetStringBuilder().Clear();
        return sounds;
    }

    static GameObject[] Blocks()
    {
        return Scenes.tags.SelectMany(GameObject.FindGameObjectsWithTag).ToArray();
    }

    static GameObject At(int row, int column)
    {
        var cell = Program.Cell(row, column);
        // A 0.01 tolerance matches cell centres; SingleOrDefault returns null for an empty cell
        // and throws if two objects share one.
        return Blocks().Concat(GameObject.FindGameObjectsWithTag("BoxObstacle")).SingleOrDefault(block =>
            Math.Abs(block.transform.position.x - cell.x) < 0.01f && Math.Abs(block.transform.position.y - cell.y) < 0.01f);
    }

    static string SpriteAt(int row, int column)
    {
        return At(row, column).GetComponent<SpriteRenderer>().sprite.name;
    }

    static T Script<T>()
    {
        // Find sees only active objects, so this needs _Scripts active.
        return GameObject.Find("_Scripts").GetComponent<T>();
    }

    [Fact]
    public void MusicPlaysOnceAndIsKeptThroughEveryLoad()
    {
        // The flag is static and outlives earlier tests, so it is reset for this test to see the
        // music start.
        typeof(GameMusicController).GetField("isGameMusicPlaying", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Open("MainScreen");
        var music = GameObject.Find("GameMusic");
        Program.Step(button: "PlayButtonClicked");
        Program.Step(button: "HomeButtonClicked");
        Program.Step(button: "ReplayButtonClicked");
        // Three scene loads after the first, yet GameMusic plays once in total.
        Assert.Equal(1, Played().Count(sound => sound == "GameMusic"));
        Assert.Same(music, GameObject.Find("GameMusic"));
    }

    [Fact]
    public void MenuSlidesUpAndIsHiddenByMOrClose()
    {
        Open("MainScreen");
        var menu = GameObject.Find("Menu");
        // One Step moves the menu from -155 to -154.25.
        Assert.Equal(-154.25f, menu.transform.position.y);
        // Fifteen seconds is 900 frames, after which the menu is asserted to stand at y = 395.5.
        Program.Wait(15);
        Assert.Equal(395.5f, menu.transform.position.y);
        Program.Step(key: KeyCode.M);
        Assert.False(menu.activeSelf);
        Program.Step(key: KeyCode.M);
        Assert.True(menu.activeSelf);
        Program.Step(button: "CloseButtonClicked");
        Assert.False(menu.activeSelf);
    }

    [Fact]
    public void ButtonsLoadTheirScenesKeepingClickSoundAndMusic()
    {
        Open("MainScreen");
        Played();
        var click = GameObject.Find("ButtonClickSound");
        var music = GameObject.Find("GameMusic");
        foreach (var (button, scene) in new[] { ("Play", "GameScreen"), ("Home", "MainScreen"), ("Replay", "GameScreen") })
        {
            Program.Step(button: button + "ButtonClicked");
            Assert.Equal(scene, Scene);
            // Each button plays exactly the click sound and no other.
            Assert.Equal(new[] { "ButtonClickSound" }, Played());
            Assert.Same(click, GameObject.Find("ButtonClickSound"));
            Assert.Same(music, GameObject.Find("GameMusic"));
        }
        bool quit = false;
        // The handler is kept in a local so it can be unsubscribed; the event is static and would
        // otherwise outlive this test.
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Program.Step(button: "ExitButtonClicked");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void BoardStartsWithCellsFromPositionsExtraRowRemovedAndIcons()
    {
        Open("GameScreen");
        var blocks = Blocks();
        // 110 cells less 4 crates leave 106 coloured blocks; 96 means the ten extra-row blocks are
        // gone.
        Assert.Equal(96, blocks.Length);
        foreach (var block in blocks.Concat(GameObject.FindGameObjectsWithTag("BoxObstacle")))
        {
            var position = block.transform.position;
            // Truncating y + 5 gives the row: y = -4.5 yields 0.
            Assert.Equal(((int)(position.y + 5), (int)(position.x + 5)), (block.GetComponent<Block>().GetRow(), block.GetComponent<Block>().GetColumn()));
        }
        // Sizes from the level: (9, 0) is in the 12 yellows, (9, 5) in 9 pinks, (5, 4) in 6 blues
        // and (1, 0) in 4 reds.
        Assert.Equal(new[] { "Y2", "K1", "B0", "R3" }, new[] { SpriteAt(9, 0), SpriteAt(9, 5), SpriteAt(5, 4), SpriteAt(1, 0) });
    }

    [Fact]
    public void TappingAGroupBlastsItAndRefillsItsColumnsFromAbove()
    {
        Open("GameScreen");
        var before = Blocks();
        var above = At(6, 4);
        Played();
        // The six blues in rows 4 and 5, columns 4 to 6, blast.
        Tap(4, 4);
        Assert.Equal(new[] { "BlockBlastSound" }, Played());
        var after = Blocks();
        Assert.Equal(96, after.Length);
        var added = after.Except(before).ToList();
        // Two refills land in each of the three blasted columns.
        Assert.Equal(new[] { 4, 4, 5, 5, 6, 6 }, added.Select(block => block.GetComponent<Block>().GetColumn()).OrderBy(column => column));
        Assert.All(added, block => Assert.True(block.GetComponent<Block>().GetRow() >= 8));
        // The purple that stood at row 6, column 4 drops two rows into the tapped cell.
        Assert.Same(above, At(4, 4));
        Assert.Equal(4, above.GetComponent<Block>().GetRow());
    }

    [Fact]
    public void TappingALoneBlockPlaysItsOwnSoundAndDestroysNothing()
    {
        Open("GameScreen");
        var before = Blocks();
        Played();
        // The red at row 3, column 5 has no red neighbour, so it plays the sound named after its
        // own object.
        Tap(3, 5);
        Assert.Equal(new[] { "Block" }, Played());
        Assert.Equal(before, Blocks());
    }

    [Fact]
    public void IconsFollowTheGroupsEveryFrame()
    {
        Open("GameScreen");
        // Retagging the yellow at row 6, column 5 joins it to the 9 pinks above, making 10, which
        // shows tier 2.
        At(6, 5).tag = "PinkBlock";
        var lone = At(3, 5).GetComponent<SpriteRenderer>();
        var sprite = At(9, 0).GetComponent<SpriteRenderer>().sprite;
        lone.sprite = sprite;
        Engine.Frame();
        Assert.Equal(new[] { "K2", "K2" }, new[] { SpriteAt(6, 5), SpriteAt(9, 7) });
        Assert.Same(sprite, lone.sprite);
    }

    [Fact]
    public void CratesCrackOnTheFirstHitBreakOnTheSecondAndSoundWhenTapped()
    {
        Open("GameScreen");
        var crate = At(0, 6);
        Played();
        // The blue pair in row 0, columns 7 and 8, blasts and cracks the crates on both sides.
        Tap(0, 7);
        Assert.Equal(new[] { "BlockBlastSound", "CrateCrackSound", "CrateCrackSound" }, Played());
        Assert.Equal(new[] { "[/", "[/" }, new[] { SpriteAt(0, 6), SpriteAt(0, 9) });
        Tap(0, 6);
        Assert.Equal(new[] { "CrateTapSound" }, Played());
        Tap(0, 4);
        // The purple pair at columns 4 and 5 cracks the crate at column 3 and breaks the already
        // cracked one at column 6.
        Assert.Equal(new[] { "BlockBlastSound", "CrateCrackSound", "DestroyBlockSound" }, Played());
        Assert.DoesNotContain(crate, GameObject.FindGameObjectsWithTag("BoxObstacle"));
    }

    [Fact]
    public void ClearingTheLastCrateLoadsWinScreenKeepingMusicAndSounds()
    {
        Open("GameScreen");
        var kept = new[] { "GameMusic", "BlockBlastSound", "DestroyBlockSound" }.Select(GameObject.Find).ToArray();
        // These taps leave one crate standing; the tap at row 1, column 9 clears it.
        foreach (var (row, column) in new[] { (0, 1), (0, 4), (0, 7), (1, 0) })
            Tap(row, column);
        Assert.Equal("GameScreen", Scene);
        Tap(1, 9);
        Assert.Equal("WinScreen", Scene);
        Assert.Equal(kept, new[] { "GameMusic", "BlockBlastSound", "DestroyBlockSound" }.Select(GameObject.Find));
    }

    [Fact]
    public void GameOverScreenLoadsTwoMinutesAfterGameScreenStarts()
    {
        Open("GameScreen");
        // 119.9 seconds rounds to 7194 frames, still short of two minutes; the further 0.2 seconds
        // passes it.
        Program.Wait(119.9);
        Assert.Equal("GameScreen", Scene);
        Program.Wait(0.2);
        Assert.Equal("GameOverScreen", Scene);
    }

    [Fact]
    public void BlocksThatTouchThroughASharedBlockFormOneGroupLoneAndOffGridBlocksNone()
    {
        Open("GameScreen");
        // A yellow copy placed in row 10, off the grid, resting on the yellow at row 9, column 0.
        var above = Object.Instantiate(At(9, 0), new Vector3(-4.5f, 5.5f, 0), new Quaternion());
        Program.Step();
        var group = Assert.Single(Script<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag("YellowBlock")));
        Assert.Equal(12, group.Distinct().Count());
        // The twelve yellows fill rows 7 to 9, columns 0 to 3; the lone yellow at row 6, column 5
        // and the off-grid copy are left out.
        Assert.Equal(12, group.Length);
        Assert.DoesNotContain(above, group);
        Assert.DoesNotContain(At(6, 5), group);
    }

    [Fact]
    public void RowBandsAndColumnWindowsEndAtTheirEdges()
    {
        Open("GameScreen");
        float[] ys = { -5.01f, -5f, -4f, -3.99f, -3f, -2f, -1f, 0f, 0.01f, 1f, 2f, 3f, 4f, 5f, 5.01f };
        // Row bands include their top edge: -4 is still row 0 and -3.99 is row 1; -5 is row 0,
        // while -5.01 and 5.01 are -1.
        int[] rows = { -1, 0, 0, 1, 1, 2, 3, 4, 5, 5, 6, 7, 8, 9, -1 };
        float[] xs = { -4.61f, -4.6f, -4.4f, -4.39f, -3.6f, -2.5f, -1.4f, -0.6f, 0.4f, 1.5f, 2.6f, 3.4f, 4.4f, 4.6f, 4.61f };
        // Columns match only within 0.1 of a centre: -4.4 is column 0 and -4.39 is -1, while 4.6
        // still counts as column 9.
        int[] columns = { -1, 0, 0, -1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 9, -1 };
        var probes = ys.Select((y, i) =>
        {
            var probe = new GameObject("Probe");
            probe.transform.position = new Vector3(xs[i], y, 0);
            return probe.AddComponent<Block>();
        }).ToArray();
        Engine.Frame();
        Assert.Equal(rows, probes.Select(probe => probe.GetRow()));
        Assert.Equal(columns, probes.Select(probe => probe.GetColumn()));
        // MovementController re-reads the rows of coloured blocks every frame, in the same bands.
        foreach (var probe in probes)
        {
            probe.gameObject.tag = "BlueBlock";
            // Wrong rows are set so that the next frame's re-read is visible; columns are not
            // checked again.
            probe.SetRow(7);
            probe.SetColumn(-1);
        }
        Engine.Frame();
        Assert.Equal(rows, probes.Select(probe => probe.GetRow()));
    }

    [Fact]
    public void IconTiersChangeAtFiveEightAndTenBlocks()
    {
        Open("GameScreen");
        var images = Script<BlockSpawner>().images;
        for (int colour = 0; colour < 6; colour++)
        {
            // Pairs of group size and expected tier: 4 gives 3, 5 to 7 give 0, 8 and 9 give 1, 10
            // gives 2.
            foreach (var (size, tier) in new[] { (4, 3), (5, 0), (7, 0), (8, 1), (9, 1), (10, 2) })
            {
                var group = GameObject.FindGameObjectsWithTag(Scenes.tags[colour]).Take(size).ToArray();
                Script<IconController>().IconUpdater(new List<GameObject[]> { group });
                Assert.All(group, block => Assert.Same(images[colour * 4 + tier], block.GetComponent<SpriteRenderer>().sprite));
            }
        }
    }

    [Fact]
    public void RefillSplitsSumToTheirCountInRunsOfDifferentColours()
    {
        Open("GameScreen");
        for (int count = 3; count <= 10; count++)
        {
            for (int attempt = 0; attempt < 20; attempt++)
            {
                var before = Blocks();
                // Each pair is a column and a count; column 4 has its centre at x = -0.5.
                Script<BlockSpawner>().SpawnBlock(new List<int[]> { new[] { 4, count } });
                var added = Blocks().Except(before).OrderBy(block => block.transform.position.y).ToList();
                // Refills stack upward from y = 5.5, one unit apart.
                Assert.Equal(Enumerable.Range(0, count).Select(i => 5.5f + i), added.Select(block => block.transform.position.y));
                Assert.All(added, block => Assert.Equal(-0.5f, block.transform.position.x));
                var runs = new List<(string tag, int length)>();
                foreach (var block in added)
                {
                    if (runs.Count > 0 && runs[^1].tag == block.tag)
                        runs[^1] = (block.tag, runs[^1].length + 1);
                    else
                        runs.Add((block.tag, 1));
                }
                // Consecutive same-tag blocks form a run; each split is asserted to have 2 to 6
                // runs of 1 to 3 blocks, no colour repeated.
                Assert.InRange(runs.Count, 2, 6);
                Assert.Equal(runs.Count, runs.Select(run => run.tag).Distinct().Count());
                Assert.All(runs, run => Assert.InRange(run.length, 1, 3));
            }
        }
    }

    [Fact]
    public void ASingleRefillBlockTakesTheColourOfTheBlockBelow()
    {
        Open("GameScreen");
        var before = Blocks();
        Script<BlockSpawner>().SpawnBlock(new List<int[]> { new[] { 5, 1 }, new[] { 8, 1 } });
        var added = Blocks().Except(before).OrderBy(block => block.transform.position.x);
        // Columns 5 and 8 have a pink and a green on top of row 9, and the single refill takes
        // tier 3 of that colour.
        Assert.Equal(new[] { "PinkBlock", "GreenBlock" }, added.Select(block => block.tag));
        Assert.Equal(new[] { "K3", "G3" }, added.Select(block => block.GetComponent<SpriteRenderer>().sprite.name));

        // x = 0.5 is column 5; Step carries out the destroys before the column is refilled with
        // nothing below it.
        foreach (var block in Blocks().Where(block => block.transform.position.x == 0.5f))
            Object.Destroy(block);
        Program.Step();
        Script<BlockSpawner>().SpawnBlock(new List<int[]> { new[] { 5, 1 } });
        Assert.Single(Blocks(), block => block.transform.position.x == 0.5f);
    }

    [Fact]
    public void SpawnHeightRisesPastBlocksSittingInACratesColumnOnly()
    {
        Open("GameScreen");
        var spawner = Script<BlockSpawner>();
        foreach (var position in new[] { new Vector3(-4.5f, 5.5f, 0), new Vector3(-4.5f, 6.5f, 0), new Vector3(-0.5f, 5.5f, 0) })
            Object.Instantiate(spawner.block, position, new Quaternion());
        Program.Step();
        var before = Blocks();
        spawner.SpawnBlock(new List<int[]> { new[] { 0, 2 }, new[] { 4, 1 } });
        var added = Blocks().Except(before).Select(block => (block.transform.position.x, block.transform.position.y));
        // Column 0 holds a crate, so its refill rises above the two blocks already there; column 4
        // has none and spawns at 5.5 despite its block.
        Assert.Equal(new[] { (-4.5f, 7.5f), (-4.5f, 8.5f), (-0.5f, 5.5f) }, added.OrderBy(position => position));

        foreach (var block in Blocks())
            Object.Destroy(block);
        Program.Step();
        // A worker task with a five second limit makes the test fail if spawning into an empty
        // board never returns.
        Assert.True(System.Threading.Tasks.Task.Run(() => spawner.SpawnBlock(new List<int[]> { new[] { 0, 2 } })).Wait(5000));
        Assert.Equal(2, Blocks().Length);
    }

    [Fact]
    public void ACrateTakesOneHitPerBlastHoweverManyNeighboursBlast()
    {
        Open("GameScreen");
        var crate = At(0, 0);
        Played();
        // The four reds by the crate at row 0, column 0 include two of its neighbours, yet it only
        // cracks.
        Tap(1, 0);
        Assert.DoesNotContain("DestroyBlockSound", Played());
        Assert.Contains(crate, GameObject.FindGameObjectsWithTag("BoxObstacle"));
        Assert.Equal("[/", crate.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void GameOptimizerLeavesTheBoardAloneWhenTheGridIsNotFull()
    {
        Engine.Open("GameScreen");
        // Engine.Open alone builds the board without a frame, so the block is inactive before any
        // script's first Update.
        At(4, 4).SetActive(false);
        Program.Step();
        // Inactive objects are not found, so 105 is the 106 built blocks less the hidden one, with
        // the extra row kept.
        Assert.Equal(105, Blocks().Length);
    }
}
