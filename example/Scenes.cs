// The engine's part that Unity's scene and prefab assets would play: builds scene 0 (the menu)
// and scene 1 (the level) from the game's own classes, with the names, tags and fields they read.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Scenes
{
    // Assets, shared by both scenes.
    static readonly AudioMixer mixer = new AudioMixer("Music_Vol", "SFX_Vol");
    /// <summary>
    /// Read once from levels.txt beside the program, with blank lines dropped; every build of scene
    /// 1 gets this same array.
    /// </summary>
    static readonly string[] levels = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "levels.txt"))
        .Where(line => line.Trim() != "").ToArray();

    /// <summary>
    /// Cleared first because the tests start the program again for each test; the order makes
    /// LoadScene(0) the menu and LoadScene(1) the level.
    /// </summary>
    public static void Register()
    {
        Engine.scenes.Clear();
        Engine.scenes.Add(Menu);
        Engine.scenes.Add(Level);
    }

    static void Menu()
    {
        var music = new GameObject("LvlMusic");
        music.AddComponent<Music_Manager>();
        music.AddComponent<AudioSource>();
        Canvas("Menu", true);
    }

    static void Level()
    {
        var level = new GameObject("Level").AddComponent<LevelManager>();
        level.lvl = levels;
        level.playerCube = Shader.Find("PlayerCube");
        // The Obstacle and Finish tags are what Program.Screen draws as '#' and 'G'; the wall and
        // the sphere get no AudioSource.
        level.goTile = Prefab("Tile", "Untagged", true);
        level.goWall = Prefab("Wall", "Obstacle", false);
        level.goGoal = Prefab("Goal", "Finish", true);
        level.goCubePlayer = Player(Prefab("Cube", "Untagged", true));
        level.goPlayer = Player(Prefab("Sphere", "Untagged", false));
        // The sphere prefab holds both a PlayerController and a PlayerSphereController, and the
        // latter is what marks it 'S' on the screen.
        level.goPlayer.AddComponent<PlayerSphereController>().finishID = 5;
        // Copies get "(Clone)" added to their name, which is why Program and the tests look for
        // "Player_Manager(Clone)".
        level.goPlayerManager = Engine.Prefab("Player_Manager");
        level.goPlayerManager.AddComponent<PlayerManager>();
        level.lvlText = Child("LevelText", Canvas("Pause", false).transform).AddComponent<TextMeshProUGUI>();
    }

    static GameObject Prefab(string name, string tag, bool sound)
    {
        var prefab = Engine.Prefab(name);
        prefab.tag = tag;
        prefab.AddComponent<MeshRenderer>();
        if (sound) prefab.AddComponent<AudioSource>();
        return prefab;
    }

    static GameObject Player(GameObject prefab)
    {
        var player = prefab.AddComponent<PlayerController>();
        player.finishID = 5;
        player.canRemoveTiles = true;
        player.finishFillSpeed = 1;
        player.finishFillMax = 1;
        return prefab;
    }

    /// <summary>
    /// Each scene has one "Canvas" with a UI_Handler: its main panel is "Menu" (open) or "Pause"
    /// (closed), and the "Volume" panel holding both sliders starts closed.
    /// </summary>
    static UI_Handler Canvas(string mainPanel, bool open)
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<AudioSource>();
        var ui = canvas.AddComponent<UI_Handler>();
        ui.main = Child(mainPanel, canvas.transform);
        ui.main.SetActive(open);
        ui.audio = Child("Volume", canvas.transform);
        ui.audio.SetActive(false);
        ui.MusicLvl = Slider("MusicLvl", ui.audio.transform);
        ui.SFXLvl = Slider("SFXLvl", ui.audio.transform);
        ui.mixer = mixer;
        return ui;
    }

    // In decibels, as the mixer takes them.
    static Slider Slider(string name, Transform panel)
    {
        // With a range of -80 to 0, a normalizedValue of 0.5 gives -40 and 0 gives -80.
        var slider = Child(name, panel).AddComponent<Slider>();
        slider.minValue = -80;
        slider.maxValue = 0;
        return slider;
    }

    static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent;
        return child;
    }
}
