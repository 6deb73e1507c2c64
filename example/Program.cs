// The start: loads the menu, runs the engine stand-in's frames, turns each typed command into
// input and shows the screen as text. The game's log goes to standard error.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Public UI_Handler methods that a "click" command may call by reflection; any other name is
    /// refused as an unknown command.
    /// </summary>
    static readonly string[] buttons = { "Play_Game", "PauseGame", "Continue", "Change_Audio", "Save_Audio", "Cancel_Audio", "Exit_Game" };
    static readonly string[] directions = { "left", "right", "up", "down" };

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        // Ends when input runs out, or when a command's frames leave Engine.running false, as the
        // tests see after Exit_Game.
        for (string line; Engine.running && (line = Console.ReadLine()) != null;)
            Console.WriteLine(Command(line) ? Screen() : "Unknown command: " + line);
    }

    public static void Start()
    {
        Scenes.Register();
        Engine.running = true;
        SceneManager.LoadScene(0);
        // LoadScene only marks a load, so the first frame builds the menu at its end and the
        // second runs the new components' Start and Update.
        Frames(2);
    }

    // Carries out one command and about two seconds of frames; false for an unknown command.
    public static bool Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length != 2) return false;
        string verb = words[0], arg = words[1];
        var d = Array.IndexOf(directions, arg);
        // For "up", d is 2 and way is (0, 1); a word outside directions gives d = -1 and (0, 0),
        // which swipe and arrow then refuse.
        var way = new Vector2(d == 0 ? -1 : d == 1 ? 1 : 0, d == 2 ? 1 : d == 3 ? -1 : 0);
        var ui = GameObject.Find("Canvas").GetComponent<UI_Handler>();
        if (verb == "swipe" && d >= 0)
        {
            // A swipe is two one-frame touches, the second 200 units away in the direction:
            // "right" goes from (500, 500) to (700, 500). Touches are cleared afterwards, so none
            // is held during the 120 frames.
            Touch(new Vector2(500, 500));
            Touch(new Vector2(500 + 200 * way.x, 500 + 200 * way.y));
            Input.touches.Clear();
        }
        else if (verb == "arrow" && d >= 0)
        {
            // One axis is held for a single frame: "left" sets Horizontal to -1 + 0 = -1, and
            // "down" sets Vertical to 0 + -1 = -1.
            Input.axes[way.x != 0 ? "Horizontal" : "Vertical"] = way.x + way.y;
            Frames(1);
            Input.axes.Clear();
        }
        else if (verb == "key" && arg.All(char.IsLetter) && Enum.TryParse(arg, true, out KeyCode key))
            Input.keysDown.Add(key);
        else if (verb == "click" && buttons.Contains(arg))
            typeof(UI_Handler).GetMethod(arg).Invoke(ui, null);
        else if ((verb == "music" || verb == "sfx") && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var level) && level >= 0 && level <= 1)
        {
            // As the slider's OnValueChanged would.
            if (verb == "music")
            {
                // The level was parsed with InvariantCulture, so "0.5" reads the same in any
                // locale; on the -80 to 0 sliders that Scenes builds, 0.5 lands at -40.
                ui.MusicLvl.normalizedValue = level;
                ui.UpdateAudioLevels();
            }
            else
            {
                ui.SFXLvl.normalizedValue = level;
                ui.UpdateSFXLevels();
            }
        }
        else
            return false;
        Frames(120);
        return true;
    }

    static void Touch(Vector2 position)
    {
        Input.touches.Clear();
        Input.touches.Add(new Touch { position = position });
        Frames(1);
    }

    static void Frames(int count)
    {
        for (var i = 0; i < count && Engine.running; i++)
            Engine.Frame();
    }

    // The scene, the level text, the open panels, the mixer, and the board with z = 0 at the bottom.
    public static string Screen()
    {
        var ui = GameObject.Find("Canvas").GetComponent<UI_Handler>();
        ui.mixer.GetFloat("Music_Vol", out var music);
        ui.mixer.GetFloat("SFX_Vol", out var sfx);
        var open = new[] { ui.main, ui.audio }.Where(panel => panel.activeSelf).Select(panel => panel.name).DefaultIfEmpty("none");
        // Only scene 1 builds a Level, so in the menu this is null and only the status line is
        // returned.
        var level = GameObject.Find("Level")?.GetComponent<LevelManager>();
        var screen = $"scene {Engine.scene}{(level ? " | " + level.lvlText.text : "")} | open: {string.Join(", ", open)} | mixer: music {music:0.#} dB, sfx {sfx:0.#} dB";
        if (!level) return screen;
        var cells = new char[12, 12];
        // The board is trimmed to the cells that hold a tile object or a nonzero ID: with the
        // furthest such cell at x = 4, z = 2, it prints 5 columns and 3 rows.
        int width = 0, height = 0;
        for (var x = 0; x < 12; x++)
            for (var z = 0; z < 12; z++)
            {
                var tile = level.tiles[x, z];
                // '_' means no tile object, '#' Obstacle, 'G' Finish, '~' a tile flagged
                // destoryed, '.' any other tile.
                cells[x, z] = tile.goTile == null ? '_' : tile.goTile.tag == "Obstacle" ? '#' : tile.goTile.tag == "Finish" ? 'G' : tile.destoryed ? '~' : '.';
                if (tile.goTile != null || tile.ID != 0)
                {
                    width = Math.Max(width, x + 1);
                    height = Math.Max(height, z + 1);
                }
            }
        // Each shape overwrites its cell at the rounded x and z; destroyed shapes compare equal to
        // null and are skipped, and a shape with a PlayerSphereController shows as 'S', others as
        // 'C'.
        foreach (var shape in GameObject.Find("Player_Manager(Clone)").GetComponent<PlayerManager>().shapes.Where(s => s != null))
            cells[(int)Math.Round(shape.transform.position.x), (int)Math.Round(shape.transform.position.z)] = shape.GetComponent<PlayerSphereController>() ? 'S' : 'C';
        // Rows run from the top z downwards, so z = 0 prints last.
        for (var z = height - 1; z >= 0; z--)
            screen += "\n" + string.Join(" ", Enumerable.Range(0, width).Select(x => cells[x, z]));
        return screen;
    }
}
