/*
 * Checks the game's scripts as they run in the small engine: xUnit makes a new instance for each
 * test, whose constructor puts the static game state back at the start menu and builds a fresh
 * scene. Tests drive frames through Host, where a key is down for a single frame and an axis stays
 * set until changed. Play brings a scene from the menu into play, and Give hands a player a
 * collectable and runs the frame of its pickup. Assertions read positions, velocities, scores, lit
 * ritual pieces and the live objects in Host.objects.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps its state in statics, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    public GameTests()
    {
        // game_state is static and outlives the previous test, and Scene.Build resets only Host,
        // so it is set here by hand.
        CameraMove.game_state = GameState.StartMenu;
        Scene.Build();
    }

    static void Play()
    {
        Host.Frame(KeyCode.Joystick1Button2);
        // Two seconds is enough for the camera's move from y = 40 down into play.
        Host.Run(2);
        Assert.Equal(GameState.OnPlay, CameraMove.game_state);
    }

    /// <summary>Puts a collectable on the player, who picks it up in the next frame.</summary>
    static GameObject Give(PlayerController player)
    {
        // The clone is active and in the scene, since the prefab flag is not copied; SetParent
        // keeps the position just set, so the item sits on the player under the spawner.
        GameObject item = UnityEngine.Object.Instantiate(Scene.Spawner.GetComponent<randomCollectable>().toBeGenerated);
        item.transform.position = player.transform.position;
        item.transform.SetParent(Scene.Spawner.transform);
        // The pickup happens in this frame; the item stays inactive while held.
        Host.Frame();
        return item;
    }

    static bool Lit(PlayerController player, int piece) => player.comp.GetChild(piece).gameObject.activeSelf;

    [Fact]
    public void StartFromTheMenuBringsTheCameraDownToPlay()
    {
        Host.Frame(KeyCode.Joystick1Button2);
        Assert.Equal(GameState.Moving, CameraMove.game_state);
        Host.Run(2);
        Assert.Equal(GameState.OnPlay, CameraMove.game_state);
        Assert.InRange(Scene.Camera.transform.position.y, -1f, 0.05f);
    }

    [Fact]
    public void Buttons7To10PauseWithTheOverlayAndButton2Resumes()
    {
        Play();
        foreach (KeyCode key in new[] { KeyCode.Joystick1Button7, KeyCode.Joystick1Button8, KeyCode.Joystick1Button9, KeyCode.Joystick1Button10 })
        {
            Host.Frame(key);
            Host.Frame();
            Assert.Equal(GameState.Pause, CameraMove.game_state);
            Assert.True(Scene.Overlay.activeSelf);
            Host.Frame(KeyCode.Joystick1Button2);
            Assert.Equal(GameState.OnPlay, CameraMove.game_state);
            Assert.False(Scene.Overlay.activeSelf);
        }
    }

    [Fact]
    public void Button1LeavesThePauseForTheMenu()
    {
        Play();
        Host.Frame(KeyCode.Joystick1Button7);
        Host.Frame(KeyCode.Joystick1Button1);
        Assert.Equal(GameState.Moving, CameraMove.game_state);
        float highest = 0;
        // The cap of 500 frames is 10 s of game time, so a camera that never settles still ends
        // the loop before the asserts.
        for (int i = 0; i < 500 && CameraMove.game_state == GameState.Moving; i++)
        {
            Host.Frame();
            highest = Math.Max(highest, Scene.Camera.transform.position.y);
        }
        // The camera rises above 36 and ends at or below 35.
        Assert.True(highest > 36);
        Assert.True(Scene.Camera.transform.position.y <= 35);
        Assert.Equal(GameState.StartMenu, CameraMove.game_state);
    }

    [Fact]
    public void AFullStickMovesAndTurnsThePlayerAPartialOneOnlyMovesItAndOnlyInPlay()
    {
        Host.axes["P1Horizontal"] = 1;
        Host.Run(0.5);
        // Before play the stick moves nothing, so the player stays at its starting x of -3.
        Assert.Equal(-3f, Scene.Player1.transform.position.x);
        Host.axes["P1Horizontal"] = 0;
        Play();
        Host.axes["P1Horizontal"] = 1;
        Host.Run(0.5);
        // 0.5 s at movementSpeed 5 is 2.5, taking x from -3 to -0.5; the range allows a frame or
        // so less.
        Assert.InRange(Scene.Player1.transform.position.x, -1f, -0.5f);
        Assert.True(Scene.Player1.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(Direction.Right, Scene.Player1.PlayerDirection);
        Host.axes["P1Horizontal"] = -0.5f;
        Host.Run(0.5);
        // Half stick for 0.5 s moves 1.25 back, to about -1.75, while the player still faces
        // right.
        Assert.InRange(Scene.Player1.transform.position.x, -2f, -1.5f);
        Assert.True(Scene.Player1.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(Direction.Right, Scene.Player1.PlayerDirection);
    }

    [Fact]
    public void AJumpLiftsOnlyFromTheGroundAndPad1LiftsFiveTimesPad2()
    {
        Play();
        Host.axes["P1Vertical"] = -1;
        float highest = -4;
        // 75 frames is 1.5 s of game time.
        for (int i = 0; i < 75; i++)
        {
            Host.Frame();
            highest = Math.Max(highest, Scene.Player1.transform.position.y);
        }
        Assert.InRange(highest, 1f, 3f);
        Host.axes["P1Vertical"] = 0;
        Host.Run(2);
        // Standing again means y = -4: the floor's top at -4.5 plus half the player's box.
        Assert.Equal(-4f, Scene.Player1.transform.position.y);
        Host.Frame(KeyCode.Joystick1Button2, KeyCode.Joystick2Button2);
        // Pad 1 gives 55, five times jumpForce 11, and pad 2 gives 11.
        Assert.Equal(55f, Scene.Player1.GetComponent<Rigidbody2D>().velocity.y, 0.01f);
        Assert.Equal(11f, Scene.Player2.GetComponent<Rigidbody2D>().velocity.y, 0.01f);
        Host.Frame(KeyCode.Joystick1Button2);
        // A second press in the air adds nothing, so gravity has already taken the velocity below
        // 55.
        Assert.True(Scene.Player1.GetComponent<Rigidbody2D>().velocity.y < 55f);
    }

    [Fact]
    public void CollectablesSpawnFrom3sInPlayAtMostTwoOnWholePlacesClearOfGroundAndPlayers()
    {
        Transform spawner = Scene.Spawner.transform;
        Play();
        // After Play the time is 2.02 s, so it is 2.82 s here and 3.12 s after the next run, with
        // the first spawn between the two.
        Host.Run(0.8);
        Assert.Equal(0, spawner.childCount);
        Host.Run(0.3);
        Assert.Equal(1, spawner.childCount);
        Host.Run(6);
        // Six more seconds still give only two.
        Assert.Equal(2, spawner.childCount);
        for (int i = 0; i < 60; i++)
        {
            Vector3 p = spawner.GetChild(0).position;
            Assert.InRange(p.x, -8f, 7f);
            Assert.InRange(p.y, -4f, 3f);
            Assert.Equal(Math.Round(p.x), p.x);
            Assert.Equal(Math.Round(p.y), p.y);
            // Layers 8 and 9 are ground and players, so the spot's 1 by 1 square touches neither.
            Assert.Null(Physics2D.OverlapArea(new Vector2(p.x - 0.5f, p.y - 0.5f), new Vector2(p.x + 0.5f, p.y + 0.5f), 1 << 8 | 1 << 9));
            // Sixty rounds of removing one and waiting 3 s check many random spots, each refilled
            // to two.
            UnityEngine.Object.Destroy(spawner.GetChild(0).gameObject);
            Host.Run(3);
            Assert.Equal(2, spawner.childCount);
        }
        // Paused, nothing refills: one remains after 6 s.
        Host.Frame(KeyCode.Joystick1Button7);
        UnityEngine.Object.Destroy(spawner.GetChild(0).gameObject);
        Host.Run(6);
        Assert.Equal(1, spawner.childCount);
    }

    [Fact]
    public void AnItemHeldSixSecondsScoresAndLightsTheNextRitualPiece()
    {
        Play();
        GameObject item = Give(Scene.Player1);
        Assert.False(item.activeSelf);
        Assert.True(Scene.Player1.CurrentTime.gameObject.activeSelf);
        Assert.Equal("5", Scene.Player1.CurrentTime.transform.GetChild(0).gameObject.GetComponent<Text>().text);
        // Holding 5.9 s gives no point, and 6.1 s gives one.
        Host.Run(5.9);
        Assert.Equal(0, Scene.Player1.score);
        Host.Run(0.2);
        Assert.Equal(1, Scene.Player1.score);
        Assert.False(item);
        Assert.False(Scene.Player1.CurrentTime.gameObject.activeSelf);
        Assert.True(Lit(Scene.Player1, 0));
        Assert.False(Lit(Scene.Player1, 1));
        Give(Scene.Player1);
        Host.Run(3);
        // The count runs from the later pickup: 3 + 5.9 = 8.9 s after the first there is still no
        // second point.
        Give(Scene.Player1);
        Host.Run(5.9);
        Assert.Equal(1, Scene.Player1.score);
        Host.Run(0.2);
        Assert.Equal(2, Scene.Player1.score);
        Assert.True(Lit(Scene.Player1, 1));
        Assert.Equal(GameState.OnPlay, CameraMove.game_state);
    }

    [Fact]
    public void TheFifthPieceWinsAndPausesTwoSecondsLater()
    {
        Play();
        // Lighting four pieces by hand makes the next point light the fifth.
        for (int i = 0; i < 4; i++)
            Scene.Player1.comp.GetChild(i).gameObject.SetActive(true);
        Give(Scene.Player1);
        Host.Run(6.1);
        Assert.True(Lit(Scene.Player1, 4));
        Assert.Equal(GameState.Won, CameraMove.game_state);
        Host.Run(2);
        Assert.Equal(GameState.Pause, CameraMove.game_state);
    }

    [Fact]
    public void AnExplosionTouchingAHolderDropsTheItemAndNoScoreFollows()
    {
        Play();
        GameObject item = Give(Scene.Player2);
        Transform explosion = Scene.Player1.FireBolt.GetComponent<FireIteration>().explosion;
        // The explosion clone lands on the holder, and in the next frame the held item is
        // destroyed and the countdown hides.
        UnityEngine.Object.Instantiate(explosion, Scene.Player2.transform.position, new Quaternion());
        Host.Frame();
        Assert.False(item);
        Assert.False(Scene.Player2.CurrentTime.gameObject.activeSelf);
        Host.Run(3);
        Give(Scene.Player2);
        Host.Run(3.5);
        Assert.Equal(0, Scene.Player2.score);
    }

    [Fact]
    public void ABoltFlies07AheadSkipsItsShooterExplodesOnThePlayerOrGroundAndTheExplosionRemovesItself()
    {
        Play();
        Host.axes["P1Horizontal"] = 1;
        Host.axes["P2Horizontal"] = -1;
        // One frame of full stick turns the players toward each other, Player1 right and Player2
        // left.
        Host.Frame();
        Host.axes.Clear();
        Transform shooter = Scene.Player1.transform;
        Host.Frame(KeyCode.Joystick1Button3);
        // The bolt appears between 0.28 and 0.32 s after the press, about 0.7 ahead of the
        // shooter.
        Host.Run(0.28);
        Assert.DoesNotContain(Host.objects, o => o.name == "Fire Bolt");
        Host.Run(0.04);
        Transform bolt = Host.objects.Single(o => o.name == "Fire Bolt").transform;
        Assert.Equal(shooter.position.x + 0.7f, bolt.position.x, 0.06f);
        // Half stick moves the shooter back without turning it.
        Host.axes["P1Horizontal"] = -0.5f;
        Host.Run(0.4);
        Host.axes.Clear();
        Host.Run(1.6);
        Assert.False(bolt);
        GameObject explosion = Host.objects.Single(o => o.layer == 10);
        // The explosion sits between 2 and 2.5, at Player2's left side: x 3 less half its box.
        Assert.InRange(explosion.transform.position.x, 2f, 2.5f);
        Host.Run(1.1);
        Assert.False(explosion);

        Host.Frame(KeyCode.Joystick1Button3);
        Host.Run(0.32);
        // The shooter turns before the bolt's first frame, so the bolt flies back through it.
        Scene.Player1.PlayerDirection = Direction.Left;
        Host.Run(3);
        // The explosion lands between -9 and -8.5, at the inner face of the left wall, which spans
        // x -10 to -9.
        Assert.InRange(Host.objects.Single(o => o.layer == 10).transform.position.x, -9f, -8.5f);
    }
}
