// Does the Unity host's part: builds the game's scene in code, as the scene file would wire the
// scripts' public fields, then runs frames with the input typed on standard input, one command a
// line: a key name (down for one frame), an axis and its value, or a number of seconds to run.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

Scene.Build();
Console.WriteLine(Scene.State());
// ReadLine gives null at the end of input, which ends the loop, so a piped script of commands runs
// to its last line and stops.
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    // A lone number is tried as seconds before it is tried as a key, because Enum.TryParse also
    // accepts numeric strings; "2" runs 2 s of game time, which Host.Run rounds to whole 0.02 s
    // frames (0.5 gives 25 frames), and the invariant culture keeps "0.5" readable whatever the
    // machine's locale.
    if (words.Length == 1 && double.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
        Host.Run(seconds);
    else if (words.Length == 1 && Enum.TryParse(words[0], out KeyCode key))
        Host.Frame(key);
    else if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        Host.axes[words[0]] = value;
    else
    {
        // A line that fits no form runs nothing, and the continue skips the state print, so only
        // the error shows.
        Console.WriteLine($"error: '{line}' is no key name, axis and value, or number of seconds");
        continue;
    }
    Console.WriteLine(Scene.State());
}

public static class Scene
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer, so Ground gives 256 and Players gives 512.
    /// </summary>
    const int Ground = 8, Players = 9, Explosions = 10, Collectables = 11;
    public static GameObject Camera, Overlay, Spawner;
    public static PlayerController Player1, Player2;

    /// <summary>Builds a new scene in the stand-in, in place of any earlier one.</summary>
    public static void Build()
    {
        Host.Reset();
        // The camera starts at y = 40; its tag lets Camera.main find it, and leaving the menu
        // moves it down to about y = 0.
        Camera = Place(new GameObject("Main Camera") { tag = "MainCamera" }, 0, 40);
        Camera.AddComponent<CameraMove>();
        Camera.AddComponent<UnityEngine.Camera>();
        Overlay = new GameObject("Pause Overlay");
        // Parenting the overlay under the camera keeps its offset, so it moves with the camera; it
        // starts hidden until a pause shows it.
        Overlay.transform.SetParent(Camera.transform);
        Overlay.SetActive(false);

        // The floor's box spans y -5.5 to -4.5, so its top at -4.5 is where the players stand.
        Border("Floor", 0, -5, 20, 1);
        // A width of 0 gives the ceiling no collider, so it is a tagged Border object that nothing
        // can touch.
        Border("Ceiling", 0, 5, 0, 0);
        Border("Right Wall", 9.5f, 0, 1, 10);
        Border("Left Wall", -9.5f, 0, 1, 10);

        var explosion = new GameObject("Explosion") { layer = Explosions };
        explosion.AddComponent<Collider2D>();
        explosion.AddComponent<Animator>();
        explosion.AddComponent<SelfDestruct>();
        // Once made a prefab, the explosion is out of Host.objects and takes no part in frames;
        // only its clones from Instantiate do.
        Host.Prefab(explosion);
        var bolt = new GameObject("Fire Bolt");
        FireIteration fire = bolt.AddComponent<FireIteration>();
        fire.explosion = explosion.transform;
        fire.groundLayers = 1 << Ground;
        fire.player = 1 << Players;
        Host.Prefab(bolt);
        var collectable = new GameObject("Collectable") { layer = Collectables };
        // A trigger collider is left out of the solids that stop falling bodies and raise
        // collisions, so players pass through collectables.
        collectable.AddComponent<Collider2D>().isTrigger = true;
        collectable.AddComponent<Renderer>().bounds.size = new Vector3(1, 1, 0);
        Host.Prefab(collectable);

        // Both players share the one bolt prefab; they start 6 apart on the floor.
        Player1 = Player("Player1", "P1", -3, bolt.transform);
        Player2 = Player("Player2", "P2", 3, bolt.transform);

        Spawner = new GameObject("Spawner");
        randomCollectable spawner = Spawner.AddComponent<randomCollectable>();
        spawner.toBeGenerated = collectable;
        spawner.groundLayers = 1 << Ground;
        spawner.players = 1 << Players;
    }

    static GameObject Place(GameObject gameObject, float x, float y)
    {
        gameObject.transform.position = new Vector3(x, y, 0);
        return gameObject;
    }

    static void Border(string name, float x, float y, float width, float height)
    {
        // Placing before any parenting matters elsewhere; here the border has no parent, so its
        // position is world space.
        GameObject border = Place(new GameObject(name) { tag = "Border", layer = Ground }, x, y);
        if (width > 0)
            border.AddComponent<Collider2D>().size = new Vector2(width, height);
    }

    static PlayerController Player(string name, string prefix, float x, Transform bolt)
    {
        // At y = -4 the player's default 1 by 1 box has its bottom at -4.5, on the floor's top.
        GameObject player = Place(new GameObject(name) { layer = Players }, x, -4);
        player.AddComponent<Collider2D>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<SpriteRenderer>();
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.playerPrefix = prefix;
        controller.movementSpeed = 5;
        controller.jumpForce = 11;
        controller.groundLayers = 1 << Ground;
        controller.collectables = 1 << Collectables;
        controller.FireBolt = bolt;
        // The checker is placed at the player's feet, 0.5 below its centre, before it is parented,
        // because SetParent keeps the world position and so records that offset.
        controller.groundChecker = Place(new GameObject(name + " Ground Checker"), x, -4.5f).transform;
        controller.groundChecker.SetParent(player.transform);
        // The countdown Text is the canvas's only child; State reads it as child 0.
        controller.CurrentTime = new GameObject(name + " Time").AddComponent<Canvas>();
        new GameObject(name + " Countdown").AddComponent<Text>().transform.SetParent(controller.CurrentTime.transform);
        // The five ritual pieces start inactive; a lit piece is an active child, which State
        // counts.
        controller.comp = new GameObject(name + " Ritual").transform;
        for (int i = 0; i < 5; i++)
        {
            var piece = new GameObject(name + " Ritual Piece " + (i + 1));
            piece.SetActive(false);
            piece.transform.SetParent(controller.comp);
        }
        return controller;
    }

    /// <summary>One line: time, state, camera, overlay, each player, and where the collectables stand.</summary>
    public static string State()
    {
        // The time, the game state, the camera's height and whether the overlay shows.
        string state = $"t={Host.time:0.00} {CameraMove.game_state} camera y={Camera.transform.position.y:0.00} overlay={(Overlay.activeSelf ? "shown" : "hidden")}";
        foreach (PlayerController player in new[] { Player1, Player2 })
        {
            Vector3 p = player.transform.position;
            int lit = Enumerable.Range(0, player.comp.childCount).Count(i => player.comp.GetChild(i).gameObject.activeSelf);
            state += $" | {player.gameObject.name} ({p.x:0.00}, {p.y:0.00}) score={player.score} lit={lit}";
            if (player.CurrentTime.gameObject.activeSelf)
                state += " countdown=" + player.CurrentTime.transform.GetChild(0).gameObject.GetComponent<Text>().text;
        }
        // Bolts and explosions are found by their components among the scene's objects; the two
        // prefabs are not in that list, so only live clones are printed.
        foreach (GameObject shot in Host.objects.Where(o => o.GetComponent<FireIteration>() || o.GetComponent<SelfDestruct>()))
            state += $" | {shot.name} ({shot.transform.position.x:0.00}, {shot.transform.position.y:0.00})";
        state += " | collectables:";
        for (int i = 0; i < Spawner.transform.childCount; i++)
        {
            GameObject item = Spawner.transform.GetChild(i).gameObject;
            // A collectable a player holds is inactive and is marked held.
            state += $" ({item.transform.position.x:0}, {item.transform.position.y:0}){(item.activeSelf ? "" : " held")}";
        }
        return state;
    }
}
