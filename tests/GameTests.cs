using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    public GameTests()
    {
        CameraMove.game_state = GameState.StartMenu;
        PlayerController.PlayerDirection = Direction.Left;
        Scene.Build();
        Host.Frame();
    }

    static void Play()
    {
        Host.Frame(KeyCode.Joystick1Button2);
        Host.Run(2);
        Assert.Equal(GameState.OnPlay, CameraMove.game_state);
    }

    [Fact]
    public void StartFromTheMenuBringsTheCameraDownToPlay()
    {
        Host.Frame(KeyCode.Joystick1Button2);
        Assert.Equal(GameState.Moving, CameraMove.game_state);
        Host.Run(2);
        Assert.Equal(GameState.OnPlay, CameraMove.game_state);
        Assert.InRange(Scene.Camera.transform.position.y, -1f, 0.05f);
    }
}
