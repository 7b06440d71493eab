/*
 * Exercises the scene's room mechanics: the locked door and keys, a pushable block, a floor switch
 * and its door, the old man's typed message, a spawn room with trap doors and a key carrier,
 * enemies removed on leaving, and a reward item for clearing a room. A room is entered by pointing
 * the camera with Game.Look and placing the player, then running a frame or two so the room's
 * scripts react. Near compares positions to within 0.2 units.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests {
    [Fact]
    public void TheLockedDoorBlocksWithoutAKeyAndOpensForOne() {
        Game.Load();
        GameObject door = Game.Find("LockedDoor");
        // From y 62, thirty frames of walking up leave the player below 62.6, and the door's
        // collider stays on.
        Game.Place(23.5f, 62);
        Game.Hold(KeyCode.UpArrow, 30);
        Assert.True(door.GetComponent<BoxCollider>().enabled);
        Assert.True(Game.PlayerObject.transform.position.y < 62.6f);
        // With one key, the next push into the door turns its collider off, swaps its sprite, and
        // spends the key.
        Game.Inventory.AddKeys(1);
        Game.Hold(KeyCode.UpArrow, 5);
        Assert.False(door.GetComponent<BoxCollider>().enabled);
        Assert.Equal("door_open", door.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(0, Game.Inventory.GetKeys());
    }

    [Fact]
    public void PushingABlockHalfASecondMovesItOneFreeTileOnceUntilTheRoomResets() {
        Game.Load();
        Game.Look(23.5f, 72);
        GameObject block = Game.Find("Block");
        // After 20 frames the block is still at 21. Thirty more frames of pushing move it one
        // tile, to 22.
        Game.Place(19.5f, 69.5f);
        Game.Hold(KeyCode.RightArrow, 20);
        Assert.Equal(new Vector3(21, 69.5f), block.transform.position);
        Game.Hold(KeyCode.RightArrow, 30);
        Assert.Equal(new Vector3(22, 69.5f), block.transform.position);
        // A second push lasting 40 frames leaves it at 22, so it moves only once.
        Game.Place(20.5f, 69.5f);
        Game.Hold(KeyCode.RightArrow, 40);
        Assert.Equal(new Vector3(22, 69.5f), block.transform.position);

        // Walking up from 23.5, 66 for ten frames puts it back at 21.
        Game.Place(23.5f, 66);
        Game.Hold(KeyCode.UpArrow, 10);
        Assert.Equal(new Vector3(21, 69.5f), block.transform.position);

        // Against a wall it stays.
        block.transform.position = new Vector3(29, 69.5f);
        // Fifty frames are well past a half-second push, yet the block at 29 does not move.
        Game.Place(27.5f, 69.5f);
        Game.Hold(KeyCode.RightArrow, 50);
        Assert.Equal(new Vector3(29, 69.5f), block.transform.position);
    }

    [Fact]
    public void SteppingOnTheSwitchOpensItsDoorAndTheRoomResetsIt() {
        Game.Load();
        GameObject door = Game.Find("SwitchDoor"), floorSwitch = Game.Find("Switch");
        // Walking right from 25, 68.5 onto the switch turns off the door's collider, shows the
        // open sprite, and turns off the switch's own collider.
        Game.Place(25, 68.5f);
        Game.Hold(KeyCode.RightArrow, 10);
        Assert.False(door.GetComponent<BoxCollider>().enabled);
        Assert.Equal("door_open", door.GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(floorSwitch.GetComponent<BoxCollider>().enabled);
        // The same walk up from 23.5, 66 as in the block test turns the door's collider back on.
        Game.Place(23.5f, 66);
        Game.Hold(KeyCode.UpArrow, 10);
        Assert.True(door.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void TheOldManTypesHisMessageAndTurnsTheSwitchBackOn() {
        Game.Load();
        GameObject oldMan = Game.Find("OldMan"), floorSwitch = Game.Find("Switch");
        // The expected message is read from the component, so the test holds for any text.
        string message = oldMan.GetComponent<TypeText>().text;
        // The switch is turned off first, so the test can see the old man turn it back on.
        floorSwitch.GetComponent<BoxCollider>().enabled = false;
        Game.Place(20, 72.2f);
        // Walking up into him from 20, 72.2 shows the text box and re-enables the switch at once.
        Game.Hold(KeyCode.UpArrow, 10);
        Text text = Game.Find("/Canvas/OldManText").GetComponent<Text>();
        Assert.True(text.gameObject.activeSelf);
        Assert.True(floorSwitch.GetComponent<BoxCollider>().enabled);
        // The box stays empty for 2.4 s. After 0.35 s more it shows two to four characters that
        // begin the message, and after 0.1 s per character the whole message is shown.
        Game.Seconds(2.4f);
        Assert.Equal("", text.text);
        Game.Seconds(0.35f);
        Assert.InRange(text.text.Length, 2, 4);
        Assert.StartsWith(text.text, message);
        Game.Seconds(message.Length * 0.1f);
        Assert.Equal(message, text.text);

        // A second touch while the message shows hides the box and empties it.
        Game.Place(20, 72.2f);
        Game.Hold(KeyCode.UpArrow, 10);
        Assert.False(text.gameObject.activeSelf);
        Assert.Equal("", text.text);

        // Cleared while he types, the box stays empty, and the next touch types the message once.
        Game.Place(20, 72.2f);
        // The third touch starts typing, and three seconds later the fourth touch clears it. The
        // final wait allows 2.7 s plus 0.1 s for each character.
        Game.Hold(KeyCode.UpArrow, 10);
        Game.Seconds(3);
        Game.Place(20, 72.2f);
        Game.Hold(KeyCode.UpArrow, 10);
        Game.Seconds(1);
        Assert.Equal("", text.text);
        Game.Place(20, 72.2f);
        Game.Hold(KeyCode.UpArrow, 10);
        Game.Seconds(2.7f + message.Length * 0.1f);
        Assert.Equal(message, text.text);
    }

    [Fact]
    public void ASpawnRoomFillsWhenEnteredShutsUntilClearedAndDropsTheKeyWhereItsCarrierDies() {
        Game.Load();
        // Pointing the camera at 39.5, 61 and placing the player at 34, 59.5 enters the spawn
        // room, and two frames let it fill.
        Game.Look(39.5f, 61);
        Game.Place(34, 59.5f);
        Game.Run(2);
        HasHealth[] stalfos = Game.All<StalfosMovement>().Select(s => s.GetComponent<HasHealth>()).ToArray();
        Assert.Equal(2, stalfos.Length);
        // Both Stalfos appear more than two units from the player on each axis.
        Assert.All(stalfos, s => Assert.True(System.Math.Abs(s.transform.position.x - 34) > 2 && System.Math.Abs(s.transform.position.y - 59.5f) > 2));
        // Exactly one of them has the key as a child, and that key's collider is off while it is
        // carried.
        HasHealth carrier = stalfos.Single(s => s.transform.Cast<Transform>().Any(t => t.name == "Key(Clone)"));
        Assert.False(carrier.transform.Cast<Transform>().Single().GetComponent<BoxCollider>().enabled);
        // After 0.2 s every TrapDoor's collider is on.
        Game.Seconds(0.2f);
        GameObject[] doors = Game.All<Transform>().Where(t => t.name == "TrapDoor").Select(t => t.gameObject).ToArray();
        Assert.All(doors, d => Assert.True(d.GetComponent<BoxCollider>().enabled));

        // The carrier's position is saved before its hp goes to zero. Two frames later the single
        // key sits within 0.2 units of that spot with its collider on, while the doors stay shut.
        Vector3 fell = carrier.transform.position;
        carrier.hp = 0;
        Game.Run(2);
        GameObject key = Game.All<Transform>().Single(t => t.name == "Key(Clone)").gameObject;
        Assert.Equal(fell, key.transform.position, new Near());
        Assert.True(key.GetComponent<BoxCollider>().enabled);
        Assert.All(doors, d => Assert.True(d.GetComponent<BoxCollider>().enabled));
        // Killing the second Stalfos turns every trap door's collider off.
        stalfos.Single(s => s != carrier).hp = 0;
        Game.Run(2);
        Assert.All(doors, d => Assert.False(d.GetComponent<BoxCollider>().enabled));
    }

    [Fact]
    public void LeavingARoomRemovesItsEnemiesAndPlacedOnesAreSwitchedOffAndBack() {
        Game.Load();
        Game.Look(39.5f, 72);
        Game.Place(34, 70.5f);
        Game.Run(2);
        // Three clones under SpawnRoom fill this room, and stepping out to x 23 removes all of
        // them.
        Assert.Equal(3, Game.All<HasHealth>().Count(h => h.name.EndsWith("(Clone)") && h.transform.parent?.name == "SpawnRoom"));
        Game.Place(23, 70.5f);
        Game.Run(2);
        Assert.Equal(0, Game.All<HasHealth>().Count(h => h.transform.parent?.name == "SpawnRoom"));

        Game.Look(55.5f, 61);
        Game.Place(51, 59.5f);
        Game.Run(2);
        // The room at 55.5, 61 holds placed BladeTraps and a Dragon, three in all. They vanish
        // from FindObjectsOfType, which returns only active objects, once the player leaves.
        Assert.Equal(3, Game.All<HasHealth>().Count(h => h.name == "BladeTrap" || h.name == "Dragon"));
        Game.Place(44, 59.5f);
        Game.Run(2);
        Assert.Equal(0, Game.All<HasHealth>().Count(h => h.name == "BladeTrap" || h.name == "Dragon"));

        // The dragon killed, the room lets go of it alone: the traps go off at their places and come back.
        Game.Place(51, 59.5f);
        Game.Run(2);
        // The traps are captured while active, so their positions can still be read after they are
        // switched off.
        BladeTrapMovement[] traps = Game.All<BladeTrapMovement>();
        Game.Find("Dragon").GetComponent<HasHealth>().hp = 0;
        Game.Run(2);
        Game.Place(44, 59.5f);
        Game.Run(2);
        Assert.Equal(0, Game.All<HasHealth>().Count(h => h.name == "BladeTrap"));
        // They are sorted by x so they can be compared in order: 51 and 60, both at y 57.5.
        Assert.Equal(new[] { new Vector3(51, 57.5f), new Vector3(60, 57.5f) }, traps.Select(t => t.transform.position).OrderBy(p => p.x));
        Game.Place(51, 59.5f);
        Game.Run(2);
        // Re-entering makes both traps active again.
        Assert.Equal(2, Game.All<BladeTrapMovement>().Length);
    }

    [Fact]
    public void TheRoomsItemAppearsWhenAllItsEnemiesAreDead() {
        Game.Load();
        Game.Look(39.5f, 72);
        Game.Place(34, 70.5f);
        Game.Run(2);
        // Left before it is cleared and entered again, it still gives one item.
        Game.Place(23, 70.5f);
        Game.Run(2);
        Game.Place(34, 70.5f);
        Game.Run(2);
        foreach (HasHealth h in Game.All<HasHealth>().Where(h => !h.isPlayer)) h.hp = 0;
        Game.Run(2);
        // Single proves there is exactly one Triforce clone, and it sits at 39, 70.5.
        Assert.Equal(new Vector3(39, 70.5f), Game.All<Transform>().Single(t => t.name == "Triforce(Clone)").position);
    }
}

/// <summary>
/// Treats vectors within 0.2 units as equal. The constant hash keeps it consistent, since near
/// vectors could otherwise hash apart.
/// </summary>
class Near : System.Collections.Generic.IEqualityComparer<Vector3> {
    public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.2f;
    public int GetHashCode(Vector3 v) => 0;
}
