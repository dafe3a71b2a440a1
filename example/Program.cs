/*
 * Runs the game as a console program: each command from standard input becomes one engine frame
 * carrying that click, key or button message. Step then runs further empty frames until nothing
 * falls, and Print shows the settled state. Scenes.Register must run before Engine.Open, which
 * builds MainScreen by name. The loop stops at end of input or once Application.Quit fires the
 * quitting event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the game from commands on standard input, one a line, starting on MainScreen; after each
/// command it prints the active scene and what it shows.
/// </summary>
public static class Program
{
    static readonly string[] buttons = { "Play", "Home", "Replay", "Exit", "Close" };

    public static void Main()
    {
        bool quit = false;
        // Quit raises this event, so a command that exits the game also skips the final Print and
        // ends the loop before the next read.
        Application.quitting += () => quit = true;
        Scenes.Register();
        Engine.Open("MainScreen");
        Step();
        Print();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Numbers outside 0 to 9 are still accepted; Cell turns them into points off the grid,
            // where a click may hit nothing.
            if (words is ["tap", var row, var column] && int.TryParse(row, out int r) && int.TryParse(column, out int c))
                Step(Cell(r, c));
            else if (words is ["key", "M"])
                Step(key: KeyCode.M);
            else if (words is ["button", var name] && buttons.Contains(name))
                Step(button: name + "ButtonClicked");
            else if (words is ["wait", var seconds] && double.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out double s) && s >= 0)
                Wait(s);
            else
            {
                Console.WriteLine("takes: tap ROW COL | key M | button Play|Home|Replay|Exit|Close | wait SECONDS");
                // A rejected line runs no frame, so nothing is printed after the usage text.
                continue;
            }
            if (!quit)
                Print();
        }
    }

    /// <summary>The centre of cell (row, column): row 0 at the bottom, column 0 at the left.</summary>
    public static Vector3 Cell(int row, int column)
    {
        // Cells are one unit wide and centred on the origin: (0, 0) maps to (-4.5, -4.5) and (9,
        // 9) to (4.5, 4.5).
        return new Vector3(-4.5f + column, -4.5f + row, 0);
    }

    /// <summary>One frame with this input, then frames until nothing falls.</summary>
    public static void Step(Vector3? click = null, KeyCode? key = null, string button = null)
    {
        Engine.Frame(click, key, button);
        // Bodies drop a quarter unit per frame, so a block falling two rows needs eight frames
        // before Frame returns false.
        while (Engine.Frame())
        {
        }
    }

    public static void Wait(double seconds)
    {
        // The frame count is seconds divided by the 1/60 frame time, rounded: 15 seconds gives 900
        // frames.
        for (int frame = 0; frame < (int)Math.Round(seconds / Engine.deltaTime); frame++)
            Engine.Frame();
        Step();
    }

    static void Print()
    {
        string scene = SceneManager.GetActiveScene().name;
        Console.WriteLine("scene: " + scene);
        if (scene == "MainScreen")
        {
            var menu = GameObject.Find("MenuController").GetComponent<MenuController>().menu;
            // Invariant culture keeps the decimal point a dot, whatever the machine's locale.
            Console.WriteLine("menu: " + (menu.activeSelf ? "shown" : "hidden") + ", y = " + menu.transform.position.y.ToString(CultureInfo.InvariantCulture));
        }
        if (scene != "GameScreen")
            return;
        var board = new Dictionary<(int, int), string>();
        foreach (var block in Scenes.tags.Append("BoxObstacle").SelectMany(GameObject.FindGameObjectsWithTag))
        {
            var position = block.transform.position;
            // Floor of y + 5 maps the centre -4.5 to row 0 and the extra row's 5.5 to row 10; a
            // later block in the same cell overwrites an earlier one.
            board[((int)Math.Floor(position.y + 5), (int)Math.Floor(position.x + 5))] = block.GetComponent<SpriteRenderer>().sprite.name;
        }
        // Printing starts at row 9 or the highest occupied row, whichever is higher, so blocks
        // above the grid are shown; empty cells print as "..".
        for (int row = board.Keys.Select(cell => cell.Item1).Append(9).Max(); row >= 0; row--)
            Console.WriteLine(row.ToString().PadLeft(2) + "  " + string.Join(" ", Enumerable.Range(0, 10).Select(column => board.GetValueOrDefault((row, column), ".."))));
    }
}
