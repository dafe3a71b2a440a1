/*
 * Builds the game's scenes in code and registers a builder per scene name for Engine to call when
 * that scene loads. Every scene gets the shared music, click sound and button objects from Common;
 * MainScreen adds the menu, and GameScreen lays out an 11-row board. That board is the ten level
 * rows plus one extra row above, with crates, sound sources, the game scripts, a block prefab for
 * the spawner and a floor of colliders.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part: builds each of the game's four scenes in code, as the scene would hold it, and
/// registers it with the engine under its name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A colour index picks both its tag here and its letter in colours, so the two arrays must
    /// stay in the same order.
    /// </summary>
    public static readonly string[] tags = { "BlueBlock", "GreenBlock", "PinkBlock", "PurpleBlock", "RedBlock", "YellowBlock" };
    /// <summary>The sprite names start with these letters, in tag order; C is a crate.</summary>
    const string colours = "BGKPRY";
    /// <summary>GameScreen's level, top row first.</summary>
    static readonly string[] level =
    {
        "YYYYRKKKGB",
        "YYYYBKKKRG",
        "YYYYGKKKBR",
        "KRGBPYRGPY",
        "PGKPBBBRYG",
        "RYPKBBBYGK",
        "GKYRGRPKRB",
        "GPRYKPGYPG",
        "RRKGYRYGRG",
        "CRRCPPCBBC",
    };
    /// <summary>The row above the full grid, at y = 5.5.</summary>
    const string extraRow = "BGKPRYBGKP";

    public static void Register()
    {
        // WinScreen and GameOverScreen share the Common builder, so they hold only music, click
        // sound and buttons.
        Engine.scenes["MainScreen"] = MainScreen;
        Engine.scenes["GameScreen"] = GameScreen;
        Engine.scenes["WinScreen"] = Common;
        Engine.scenes["GameOverScreen"] = Common;
    }

    static void Common()
    {
        var music = new GameObject("GameMusic");
        music.AddComponent<AudioSource>();
        music.AddComponent<GameMusicController>();
        new GameObject("ButtonClickSound").AddComponent<AudioSource>();
        new GameObject("Buttons").AddComponent<ButtonController>();
    }

    static void MainScreen()
    {
        Common();
        var menu = new GameObject("Menu");
        menu.transform.position = new Vector3(0, -155f, 0);
        new GameObject("MenuController").AddComponent<MenuController>().menu = menu;
    }

    static void GameScreen()
    {
        Common();
        // Four sprites per colour, named letter plus tier: index 9 gives colours[2] and tier 1, so
        // "K1"; a block's sprite for colour c and tier t is images[c * 4 + t].
        var images = Enumerable.Range(0, 24).Select(i => new Sprite { name = colours[i / 4] + (i % 4).ToString() }).ToArray();
        // Two-character names keep crates aligned with block sprite names when Program prints the
        // board.
        var crateSprite = new Sprite { name = "[]" };
        var crackedSprite = new Sprite { name = "[/" };
        // Every crate's controller shares this one pair of sources.
        var crateSounds = new[] { new GameObject("CrateCrackSound").AddComponent<AudioSource>(), new GameObject("CrateTapSound").AddComponent<AudioSource>() };
        for (int row = 0; row <= 10; row++)
        {
            for (int column = 0; column < 10; column++)
            {
                // Row 10 is the extra row; otherwise level is read upside down, so row 0 takes the
                // last string, "CRRCPPCBBC".
                char cell = row == 10 ? extraRow[column] : level[9 - row][column];
                var position = Program.Cell(row, column);
                if (cell != 'C')
                {
                    // IndexOf maps a letter to its colour index, so 'K' gives 2, which is
                    // PinkBlock.
                    Block(images, colours.IndexOf(cell), position);
                    continue;
                }
                var crate = new GameObject("Crate") { tag = "BoxObstacle" };
                crate.transform.position = position;
                // A crate gets a collider but no Rigidbody2D, so it never falls yet still stops
                // blocks above it and takes clicks.
                crate.AddComponent<Block>();
                var controller = crate.AddComponent<BoxObstacleController>();
                controller.image = crackedSprite;
                controller.sounds = crateSounds;
                crate.AddComponent<SpriteRenderer>().sprite = crateSprite;
                crate.AddComponent<BoxCollider2D>();
            }
        }
        new GameObject("BlockBlastSound").AddComponent<AudioSource>();
        new GameObject("DestroyBlockSound").AddComponent<AudioSource>();
        var scripts = new GameObject("_Scripts");
        scripts.AddComponent<GameController>();
        scripts.AddComponent<IconController>();
        var spawner = scripts.AddComponent<BlockSpawner>();
        // Prefab removes this blue block from the scene, so it is not counted on the board and
        // serves only as the template the spawner copies.
        spawner.block = Engine.Prefab(Block(images, 0, new Vector3()));
        spawner.images = images;
        scripts.AddComponent<MovementController>();
        // Floor colliders sit in row -1 at y = -5.5, so falling blocks come to rest with row 0 at
        // y = -4.5.
        for (int column = 0; column < 10; column++)
        {
            var floor = new GameObject("Floor");
            floor.transform.position = Program.Cell(-1, column);
            floor.AddComponent<BoxCollider2D>();
        }
    }

    static GameObject Block(Sprite[] images, int colour, Vector3 position)
    {
        var block = new GameObject("Block") { tag = tags[colour] };
        block.transform.position = position;
        block.AddComponent<Block>();
        // New blocks start on tier 3: a blue block shows "B3".
        block.AddComponent<SpriteRenderer>().sprite = images[colour * 4 + 3];
        block.AddComponent<AudioSource>();
        block.AddComponent<BoxCollider2D>();
        block.AddComponent<Rigidbody2D>();
        return block;
    }
}
