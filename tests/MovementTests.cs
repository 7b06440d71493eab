/*
 * Drives the player through movement in the scene: walking with the arrow keys, scrolling through
 * a doorway, taking the stairs to a hidden room and back, sliding the score panel with Space, and
 * switching levels with 4. Positions and camera placements are read after counted frames, so
 * speeds and durations are checked at 60 frames a second. The map marker's anchored x shows which
 * room is in view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MovementTests {
    [Fact]
    public void ArrowKeysWalkOneAxisAtFourUnitsASecondAndSnapTheOther() {
        Game.Load();
        // The y of 58.3 is off the row, and walking along x snaps it to 58.5.
        Game.Place(20, 58.3f);
        // Sixteen frames at 4 units a second cover 16/60 × 4 ≈ 1.07 units, so x ends near 21.
        Game.Hold(KeyCode.RightArrow, 16);
        Vector3 at = Game.PlayerObject.transform.position;
        Assert.InRange(at.x, 20.9f, 21.1f);
        Assert.Equal(58.5f, at.y, 3);
        Assert.Equal(Player.Direction.East, Player.direction);
        Assert.Equal(1f, Game.PlayerObject.GetComponent<Animator>().GetFloat("horizontal_input"));

        // Up is held under Left, yet y stays at 58.5, so only one axis moves and the player faces
        // west.
        Engine.Hold(KeyCode.UpArrow);
        Game.Hold(KeyCode.LeftArrow, 16);
        Engine.Release(KeyCode.UpArrow);
        at = Game.PlayerObject.transform.position;
        Assert.Equal(58.5f, at.y, 3);
        Assert.InRange(at.x, 19.9f, 20.1f);
        Assert.Equal(Player.Direction.West, Player.direction);
        Assert.True(Game.PlayerObject.GetComponent<Animator>().GetBool("facingLeft"));
        // Facing west turns the object 180 degrees about y.
        Assert.Equal(180f, Game.PlayerObject.transform.eulerAngles.y, 2);
        // Player.location matches the transform's position.
        Assert.Equal(at, Player.location);
    }

    [Fact]
    public void ADoorwayScrollsTheCameraOneRoomAndStepsThePlayerIn() {
        Game.Load();
        Game.Place(29, 59.5f);
        // Walking right from x 29 reaches the doorway, and control is taken away while the camera
        // scrolls.
        Game.Hold(KeyCode.RightArrow, 30);
        Assert.False(Player.player_control);
        Game.Seconds(3);
        // After three seconds the camera sits one room over at 39.5, 61, and the player has
        // stepped in to about x 33.4 to 34.2. The map marker moves to 26.
        Assert.Equal(new Vector3(39.5f, 61, -10), Camera.main.transform.position);
        Assert.InRange(Game.PlayerObject.transform.position.x, 33.4f, 34.2f);
        Assert.Equal(26f, Game.Find("/Canvas/ScorePanel/MapLocation").GetComponent<RectTransform>().anchoredPosition.x, 2);
        Assert.True(Player.player_control);

        // From the room beyond, the guide by its door points the way back.
        Camera.main.transform.position = new Vector3(55.5f, 72, -10);
        // With the camera set by hand on the room at 55.5, 72, walking left from x 50 scrolls back
        // to 39.5, 72 and moves the marker to 0.
        Game.Place(50, 70.5f);
        Game.Hold(KeyCode.LeftArrow, 30);
        Game.Seconds(3);
        Assert.Equal(new Vector3(39.5f, 72, -10), Camera.main.transform.position);
        Assert.Equal(0f, Game.Find("/Canvas/ScorePanel/MapLocation").GetComponent<RectTransform>().anchoredPosition.x, 2);
    }

    [Fact]
    public void TheStairsFadeToTheHiddenRoomAndBackOut() {
        Game.Load();
        Game.Place(29, 61.5f);
        // Ten frames up from 29, 61.5 reach the stairs, which start the camera fade.
        Game.Hold(KeyCode.UpArrow, 10);
        Assert.True(Game.Find("CameraFade").GetComponent<Animator>().GetBool("Fade"));
        Game.Seconds(1.2f);
        // After 1.2 s the player is at 19, 84, the camera at 23.5, 81, and the map marker is
        // hidden.
        Assert.Equal(new Vector3(19, 84, 0), Game.PlayerObject.transform.position);
        Assert.Equal(new Vector3(23.5f, 81, -10), Camera.main.transform.position);
        Assert.False(Game.Find("/Canvas/ScorePanel/MapLocation").activeSelf);
        Game.Seconds(1);
        // 140 frames of walking right reach the way out. After the fade the player stands at 22,
        // 58 and the marker shows again.
        Game.Hold(KeyCode.RightArrow, 140);
        Game.Seconds(1.2f);
        Assert.Equal(new Vector3(22, 58, 0), Game.PlayerObject.transform.position);
        Assert.Equal(new Vector3(23.5f, 61, -10), Camera.main.transform.position);
        Assert.True(Game.Find("/Canvas/ScorePanel/MapLocation").activeSelf);
    }

    [Fact]
    public void SpaceEasesTheScorePanelOutAndBack() {
        Game.Load();
        Game.Press(KeyCode.Space);
        Game.Seconds(2);
        // Two seconds let the eased slide finish at -272. A precision of 0 compares both values
        // rounded to whole numbers.
        Assert.Equal(-272f, Game.Find("/Canvas/ScorePanel").GetComponent<RectTransform>().anchoredPosition.x, 0);
        Game.Press(KeyCode.Space);
        Game.Seconds(2);
        Assert.Equal(0f, Game.Find("/Canvas/ScorePanel").GetComponent<RectTransform>().anchoredPosition.x, 0);
    }

    [Fact]
    public void FourSwitchesBetweenTheLevelsAndTheScreenIsSet() {
        Game.Load();
        // After loading, the window is 1024 by 960.
        Assert.Equal(1024, Screen.width);
        Assert.Equal(960, Screen.height);
        Game.Press(KeyCode.Alpha4);
        // Two frames let the scene load finish before the active scene is read. The second level
        // holds a FunBall.
        Game.Run(2);
        Assert.Equal(Scenes.Second, SceneManager.GetActiveScene().name);
        Assert.NotNull(Game.Find("FunBall"));
        Game.Press(KeyCode.Alpha4);
        Game.Run(2);
        Assert.Equal(Scenes.First, SceneManager.GetActiveScene().name);
    }
}
