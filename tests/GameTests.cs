/*
 * Plays the game through Program.Start and Program.Command and checks what each step leaves in the
 * scenes, the saved preferences, the mixer, the board and the shapes. Every test begins in the
 * constructor, which points PlayerPrefs at a new temporary file and relaunches to the menu inside
 * the one static world that the previous test left behind. The helper properties find their
 * objects again on each use, because every scene load builds new ones. References taken before a
 * command can still be checked afterwards, since a destroyed object compares equal to null but
 * keeps its fields.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job through the scenes that the start builds and the commands that a player types.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temporary prefs file
    /// and a freshly loaded menu.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        Launch();
    }

    static void Launch()
    {
        // The music object survives scene loads, so without this a second one would join the one
        // the menu builds; the destroy is queued and carried out in Start's first frame, just
        // before the menu loads.
        Object.Destroy(GameObject.Find("LvlMusic"));
        Program.Start();
    }

    static void Run(params string[] commands)
    {
        foreach (var command in commands)
            Assert.True(Program.Command(command), command);
    }

    /// <summary>
    /// Looked up on every use because each scene load replaces these objects.
    /// </summary>
    static LevelManager Level => GameObject.Find("Level").GetComponent<LevelManager>();
    static UI_Handler Ui => GameObject.Find("Canvas").GetComponent<UI_Handler>();
    static List<GameObject> Shapes => GameObject.Find("Player_Manager(Clone)").GetComponent<PlayerManager>().shapes;

    static float Mixer(string name)
    {
        // A name the mixer does not expose reads as 0.
        Ui.mixer.GetFloat(name, out var value);
        return value;
    }

    [Fact]
    public void PlayOpensTheFirstLevelAndKeepsTheMusic()
    {
        var music = GameObject.Find("LvlMusic");
        PlayerPrefs.SetInt("Level", 2);
        Run("click Play_Game");
        Assert.Equal(1, Engine.scene);
        Assert.Equal("Level 1", Level.lvlText.text);
        Assert.Equal(new Vector3(1, 0, 1), Shapes[0].transform.position);
        Assert.True(music && GameObject.Find("LvlMusic") == music);
    }

    [Fact]
    public void VolumesAreSetSavedCancelledAndAppliedAtStart()
    {
        Run("click Change_Audio");
        Assert.True(Ui.audio.activeSelf && !Ui.main.activeSelf);
        Run("music 0.5", "sfx 0.03");
        // On the -80 to 0 sliders, 0.5 gives -80 + 0.5 × 80 = -40, and 0.03 gives -80 + 2.4 =
        // -77.6.
        Assert.Equal(-40, Mixer("Music_Vol"));
        Assert.Equal(-77.6f, Mixer("SFX_Vol"), 3);
        Assert.Equal(1, Ui.GetComponent<AudioSource>().timesPlayed);
        Run("click Save_Audio");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Music_Vol"));
        Assert.Equal(0.03f, PlayerPrefs.GetFloat("SFX_Vol"), 3);
        Assert.True(Ui.main.activeSelf && !Ui.audio.activeSelf);
        Run("click Change_Audio", "music 1", "click Cancel_Audio");
        Assert.Equal(-40, Mixer("Music_Vol"));
        // At start a saved level at or below 0.05 is muted.
        Launch();
        Assert.Equal(-40, Mixer("Music_Vol"));
        Assert.Equal(-80, Mixer("SFX_Vol"));
    }

    [Fact]
    public void PauseStopsTimeUntilContinueAndExitQuits()
    {
        Run("click Play_Game", "key escape");
        Assert.True(Ui.main.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // With timeScale 0 the frames move nothing, yet the swipe is not lost: once Continue
        // resumes time, the cube reaches (3, 0, 1).
        Run("swipe right");
        Assert.Equal(new Vector3(1, 0, 1), Shapes[0].transform.position);
        Run("click Continue");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(new Vector3(3, 0, 1), Shapes[0].transform.position);
        Run("click PauseGame");
        Assert.True(Ui.main.activeSelf);
        Run("click Exit_Game");
        Assert.False(Engine.running);
    }

    [Fact]
    public void LevelResumesTheSavedLevelAndBuildsItsLine()
    {
        Run("click Play_Game");
        PlayerPrefs.SetInt("Level", 1);
        // Restarting after the saved level is set to 1 shows "Level 2", and a saved value equal to
        // the level count shows "Level 1" again.
        Run("key r");
        Assert.Equal("Level 2", Level.lvlText.text);
        PlayerPrefs.SetInt("Level", Level.lvl.Length);
        Run("key r");
        Assert.Equal("Level 1", Level.lvlText.text);
        var tiles = Level.tiles;
        Assert.Equal("Obstacle", tiles[0, 1].goTile.tag);
        Assert.Equal(new Vector3(0, -0.1f, 1), tiles[0, 1].goTile.transform.position);
        Assert.Equal(new Vector3(2, -0.55f, 1), tiles[2, 1].goTile.transform.position);
        Assert.Equal(2, tiles[2, 1].ID);
        Assert.Equal("Finish", tiles[3, 2].goTile.tag);
        Assert.Equal(5, tiles[3, 2].ID);
        Assert.Equal(2, tiles[4, 1].ID);
        Assert.Equal(new Vector3(4, 0, 1), Shapes[1].transform.position);
    }

    [Fact]
    public void SwipeSlidesToAWallOrASettledCubeAndCrumblesThePathLeft()
    {
        Run("click Play_Game");
        var left = Level.tiles[1, 1].goTile;
        Run("swipe right");
        Assert.Equal(new Vector3(3, 0, 1), Shapes[0].transform.position);
        Assert.Equal(new Vector3(4, 0, 1), Shapes[1].transform.position);
        // A destroyed object equals null but its fields can still be read, which lets the sound
        // count be checked afterwards.
        Assert.True(left == null);
        Assert.Equal(1, left.GetComponent<AudioSource>().timesPlayed);
        Assert.True(Level.tiles[2, 1].goTile == null);
        Assert.False(Level.tiles[3, 1].destoryed || Level.tiles[4, 1].destoryed);
    }

    [Fact]
    public void CrossingAHoleRestartsTheLevel()
    {
        Run("click Play_Game", "key x");
        var level = Level;
        Run("swipe right");
        // The reload set off by the hole destroyed the old LevelManager.
        Assert.True(level == null);
        Assert.Equal("Level 2", Level.lvlText.text);
        Assert.Equal(new Vector3(1, 0, 1), Shapes[0].transform.position);
    }

    [Fact]
    public void CubesOnTheGoalsTurnRedDissolveAndTheNextLevelLoads()
    {
        Run("click Play_Game", "swipe right");
        var cube = Shapes[0];
        var goal = Level.tiles[3, 2].goTile;
        Run("swipe up");
        Assert.Equal(1, goal.GetComponent<AudioSource>().timesPlayed);
        Assert.Equal(Color.red, cube.GetComponent<MeshRenderer>().material.color);
        Assert.True(cube == null);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        Assert.Equal("Level 2", Level.lvlText.text);
    }

    [Fact]
    public void KeysRestartAndSkipTheLevel()
    {
        Run("click Play_Game", "swipe right", "key r");
        Assert.Equal(new Vector3(1, 0, 1), Shapes[0].transform.position);
        Assert.Equal("Level 1", Level.lvlText.text);
        Run("key x");
        Assert.Equal("Level 2", Level.lvlText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void ArrowsRollTheSphereAndItsGoalRemovesItAfterTheLastLevel()
    {
        // Two skips reach the third level, whose first shape the arrow commands then move.
        Run("click Play_Game", "key x", "key x");
        var sphere = Shapes[0];
        Run("arrow left");
        Assert.Equal(new Vector3(1, 0, 1), sphere.transform.position);
        Run("arrow right");
        Assert.Equal(new Vector3(2, 0, 1), sphere.transform.position);
        Assert.True(Level.tiles[1, 1].destoryed);
        var music = GameObject.Find("LvlMusic");
        Run("arrow right", "arrow right");
        Assert.True(sphere == null);
        Assert.Equal(0, Engine.scene);
        // After the last level, scene 0 loads again: the old music object is gone and the menu has
        // built a new LvlMusic.
        Assert.True(music == null && GameObject.Find("LvlMusic"));
    }
}
