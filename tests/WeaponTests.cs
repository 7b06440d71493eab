/*
 * Tests the player's weapons: the sword and its beam, the bow paid for with rupees, the bomb, the
 * boomerang, and stepping the B weapon with Space. Take picks up an item by placing the player 1.2
 * units below it and walking up for 12 frames. X swings the sword and Z uses the B weapon. Enemies
 * are pinned with Game.Still, so hits and knockback are read from known positions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests {
    static void Take(float x, float y) {
        Game.Place(x, y - 1.2f);
        Game.Hold(KeyCode.UpArrow, 12);
    }

    [Fact]
    public void TheSwordShowsHurtsWhatItTouchesAndAtFullHealthFiresABeam() {
        Game.Load();
        // The Stalfos at 25 is beyond the sword from x 20, so its drop from 2 to 1.5 hp within 0.4
        // s comes from the full-health beam, which also knocks it past 25.5.
        GameObject far = Game.Still("Stalfos", 25, 58.5f);
        Game.Face(KeyCode.RightArrow, 20, 58.5f);
        Game.Press(KeyCode.X);
        Game.Seconds(0.4f);
        Assert.Equal(1.5f, far.GetComponent<HasHealth>().hp);
        Assert.True(far.transform.position.x > 25.5f);
        Assert.True(Player.player_control);

        // A second Stalfos at 21.15, just ahead of the player, is hit by the sword itself within
        // 0.1 s.
        GameObject near = Game.Still("Stalfos", 21.15f, 58.5f);
        Game.Press(KeyCode.X);
        Game.Seconds(0.1f);
        Assert.Equal(1.5f, near.GetComponent<HasHealth>().hp);

        // Facing a wall, the sword shows for 0.3 s and the beam bursts into four pieces where it leaves the room.
        Game.Seconds(1);
        // After a second's wait and facing up from 20, 58.5, Peak counts one slash in the first
        // 0.1 s and four effect pieces in the next 0.5 s. Nothing of the sword is left afterwards.
        Game.Face(KeyCode.UpArrow, 20, 58.5f);
        Game.Press(KeyCode.X);
        Assert.Equal(1, Game.Peak("SwordSlash", 0.1f));
        Assert.Equal(4, Game.Peak("SwordEffect", 0.5f));
        Assert.Equal(0, Game.Count("SwordSlash") + Game.Count("SwordBeam") + Game.Count("SwordEffect"));
    }

    [Fact]
    public void TheBowSpendsARupeeOnAnArrowThatHurtsAndWithoutRupeesDoesNothing() {
        Game.Load();
        // Walking right from 23, 84 for 12 frames picks up the Bow, which becomes the B weapon.
        Game.Place(23, 84);
        Game.Hold(KeyCode.RightArrow, 12);
        Assert.Equal("Bow", Game.Inventory.weaponB.name);
        GameObject stalfos = Game.Still("Stalfos", 24, 58.5f);
        Game.Face(KeyCode.RightArrow, 20, 58.5f);
        // With no rupees, Z makes no arrow within 0.3 s, and control is never lost.
        Game.Press(KeyCode.Z);
        Game.Seconds(0.3f);
        Assert.Equal(0, Game.Count("Arrow"));
        Assert.True(Player.player_control);

        // Of the two rupees added, one is spent at once. The arrow exists at 0.12 s, and by 0.32 s
        // it has taken 1 hp, twice the sword's 0.5, and knocked the Stalfos past 24.5.
        Game.Inventory.AddRupees(2);
        Game.Press(KeyCode.Z);
        Assert.Equal(1, Game.Inventory.GetRupees());
        Game.Seconds(0.12f);
        Assert.Equal(1, Game.Count("Arrow"));
        Game.Seconds(0.2f);
        Assert.Equal(1f, stalfos.GetComponent<HasHealth>().hp);
        Assert.True(stalfos.transform.position.x > 24.5f);
    }

    [Fact]
    public void ABombGoesOneTileAheadAndAfterASecondHurtsAndOpensWhatIsNear() {
        Game.Load();
        // Take at 25, 61.5 collects four bombs and sets the Bomb as B.
        Take(25, 61.5f);
        Assert.Equal(4, Game.Inventory.GetBombs());
        Assert.Equal("Bomb", Game.Inventory.weaponB.name);
        GameObject stalfos = Game.Still("Stalfos", 18, 61);
        // Facing left at 19, 59.5, the bomb lands one tile ahead at 18, 59.5 and costs one bomb. A
        // second Z while it lies there spends none.
        Game.Face(KeyCode.LeftArrow, 19, 59.5f);
        Game.Press(KeyCode.Z);
        Game.Seconds(0.1f);
        Assert.Equal(3, Game.Inventory.GetBombs());
        Assert.Equal(new Vector3(18, 59.5f), Game.All<Bomb>().Single(b => b.name == "PlacedBomb(Clone)").transform.position);
        Game.Press(KeyCode.Z);
        Assert.Equal(3, Game.Inventory.GetBombs());
        // After 1.05 s more it has gone off. The Stalfos 1.5 units away loses half a heart, and
        // the cracked wall's collider is off with its opening sprite showing.
        Game.Seconds(1.05f);
        Assert.Equal(1.5f, stalfos.GetComponent<HasHealth>().hp);
        GameObject wall = Game.Find("CrackedWall");
        Assert.False(wall.GetComponent<BoxCollider>().enabled);
        Assert.Equal("opening", wall.GetComponent<SpriteRenderer>().sprite.name);
        // Seven dust clouds peak within 0.1 s, and 0.2 s later the dust and the bomb are all gone.
        Assert.Equal(7, Game.Peak("Dust", 0.1f));
        Game.Seconds(0.2f);
        Assert.Equal(0, Game.Count("Dust"));
        Assert.Equal(0, Game.Count("PlacedBomb"));

        // With the last three bombs subtracted, Z places no bomb.
        Game.Inventory.SubtractBombs(3);
        Game.Press(KeyCode.Z);
        Game.Seconds(0.1f);
        Assert.Equal(0, Game.Count("PlacedBomb"));
    }

    [Fact]
    public void TheBoomerangTurnsAtTheRoomsEdgeComesBackAndCollectsAndStuns() {
        Game.Load();
        Take(26, 61.5f);
        Assert.Equal("Boomerang", Game.Inventory.weaponB.name);
        // Facing right from 20, 57.5, Z throws the boomerang. Pressing Z again 0.3 s later still
        // leaves just one in flight.
        Game.Face(KeyCode.RightArrow, 20, 57.5f);
        Game.Press(KeyCode.Z);
        Game.Seconds(0.3f);
        Game.Press(KeyCode.Z);
        Assert.Equal(1, Game.Count("boomerang(Clone)"));
        float furthest = 0;
        // Its furthest x is tracked for up to 120 frames or until it is caught. It turns between
        // 29 and 29.6.
        for (int i = 0; i < 120 && Game.Count("boomerang(Clone)") > 0; i++) {
            furthest = System.Math.Max(furthest, Game.All<Boomerang>().Single(b => b.name == "boomerang(Clone)").transform.position.x);
            Game.Run(1);
        }
        Assert.InRange(furthest, 29, 29.6f);
        Assert.Equal(0, Game.Count("boomerang(Clone)"));

        // An enemy it hits is stunned for a second and sends it back; a Keese also loses half a heart.
        GameObject stalfos = Game.Still("Stalfos", 23, 57.5f), keese = Game.Still("Keese", 23, 59.5f);
        // Still disabled the Stalfos's EnemyMovement, so finding it enabled 1.9 s after the throw
        // shows the stun ended. Its hp stays at 2.
        Game.Press(KeyCode.Z);
        Game.Seconds(0.4f);
        Assert.Equal(2f, stalfos.GetComponent<HasHealth>().hp);
        Game.Seconds(1.5f);
        Assert.True(stalfos.GetComponent<EnemyMovement>().enabled);
        // The player faces right along the Keese's current row.
        Game.Face(KeyCode.RightArrow, 20, keese.transform.position.y);
        Game.Press(KeyCode.Z);
        Game.Seconds(0.4f);
        Assert.Equal(0.5f, keese.GetComponent<HasHealth>().hp);

        // Thrown along the row of rupees, it collects them.
        Game.Seconds(2);
        // Two seconds on, facing right along y 61.5 from 18, the boomerang raises the rupee count
        // to 3 within 0.5 s.
        Game.Face(KeyCode.RightArrow, 18, 61.5f);
        Game.Press(KeyCode.Z);
        Game.Seconds(0.5f);
        Assert.Equal(3, Game.Inventory.GetRupees());
    }

    [Fact]
    public void SpaceStepsTheBWeaponThroughTheWeaponsHeldAndShowsItsIcon() {
        Game.Load();
        Take(25, 61.5f);
        Take(26, 61.5f);
        // After both pickups the Bomb is still B. Each Space switches to the other weapon and
        // shows only that weapon's icon under /Canvas/ScorePanel/B.
        Assert.Equal("Bomb", Game.Inventory.weaponB.name);
        Game.Press(KeyCode.Space);
        Assert.Equal("Boomerang", Game.Inventory.weaponB.name);
        Assert.True(Game.Find("/Canvas/ScorePanel/B/Boomerang").activeSelf);
        Assert.False(Game.Find("/Canvas/ScorePanel/B/Bomb").activeSelf);
        Game.Press(KeyCode.Space);
        Assert.Equal("Bomb", Game.Inventory.weaponB.name);
        Assert.True(Game.Find("/Canvas/ScorePanel/B/Bomb").activeSelf);

        // The boomerang caught on its return is not held twice.
        Game.Press(KeyCode.Space);
        // Space selects the boomerang, Z throws it, and two seconds let it return. Two more
        // presses of Space must then land back on the Boomerang, so only two weapons are held.
        Game.Press(KeyCode.Z);
        Game.Seconds(2);
        Game.Press(KeyCode.Space);
        Game.Press(KeyCode.Space);
        Assert.Equal("Boomerang", Game.Inventory.weaponB.name);
    }
}
