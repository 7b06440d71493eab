/*
 * Exercises the objects of level 1, loaded with Game.Load(1): bumpers, the puzzle dragon with its
 * switch door, and the fun ball. Each test moves the player frame by frame and reads animator
 * flags, enabled components, rigidbody velocities and sprite colours to see the effects.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CustomLevelTests {
    [Fact]
    public void ABumperThrowsThePlayerOrAnEnemyAwayAlongItsFacingAndSendsProjectilesBack() {
        Game.Load(1);
        GameObject bumper = null;
        foreach (Bouncy b in Game.All<Bouncy>()) {
            if (b.transform.position == new Vector3(25, 57.5f)) bumper = b.gameObject;
        }
        Game.Place(23.4f, 57.5f);
        // Steps right one frame at a time, at most 20, and stops on the frame the Hit flag turns
        // on, so hit records the moment of contact.
        for (int i = 0; i < 20 && !bumper.GetComponent<Animator>().GetBool("Hit"); i++) Game.Hold(KeyCode.RightArrow, 1);
        Assert.True(bumper.GetComponent<Animator>().GetBool("Hit"));
        float hit = Time.time;
        Game.Hold(KeyCode.RightArrow, 2);
        Game.Seconds(0.4f);
        // Within 0.4 s he is past x 27 on the same row, so the throw runs straight east along the
        // bumper's facing.
        Assert.True(Game.PlayerObject.transform.position.x > 27);
        Assert.Equal(57.5f, Game.PlayerObject.transform.position.y, 2);
        Game.Seconds(0.5f);
        Assert.False(bumper.GetComponent<Animator>().GetBool("Hit"));
        // Thrown against the east wall, he stops at it and stays inside the room.
        Assert.Equal(new Vector3(29, 57.5f), Game.PlayerObject.transform.position);

        GameObject stalfos = Game.Still("Stalfos", 26.05f, 59.5f);
        stalfos.transform.position = new Vector3(26, 58.5f);
        Game.Seconds(0.4f);
        Assert.True(stalfos.transform.position.x > 26.5f);
        Assert.True(stalfos.GetComponent<EnemyMovement>().enabled);
        // Hit again just before the player's three seconds are up, it is still pushed and let go.
        while (Time.time < hit + 2.85f) Game.Run(1);
        stalfos.transform.position = new Vector3(26, 58.5f);
        Game.Seconds(0.35f);
        Assert.True(stalfos.GetComponent<EnemyMovement>().enabled);
        // Once the push is over, bounced reads false again.
        Assert.False(stalfos.GetComponent<HasHealth>().bounced);
        Object.Destroy(stalfos);
        Game.Seconds(0.5f);
        Assert.False(bumper.GetComponent<Animator>().GetBool("Hit"));

        // An arrow shot at the bumper that faces the player comes back at him.
        Game.Inventory.AddWeapon(Game.Inventory.bow);
        Game.Inventory.AddRupees(1);
        Game.Seconds(1);
        Game.Face(KeyCode.RightArrow, 26, 61.6f);
        float hp = Game.Health.hp;
        Game.Press(KeyCode.Z);
        float furthest = 0, last = 0;
        // Each frame records the arrow's x and keeps its furthest point; it must pass x 27 and
        // finish more than a unit short of that, having turned back, and the player loses exactly
        // one hp.
        for (int i = 0; i < 30; i++, Game.Run(1)) {
            foreach (Bow arrow in Game.All<Bow>()) last = arrow.transform.position.x;
            furthest = System.Math.Max(furthest, last);
        }
        Assert.True(furthest > 27 && last < furthest - 1);
        Assert.Equal(hp - 1, Game.Health.hp);
    }

    [Fact]
    public void ThePuzzleDragonFlashesUntilItsFireballPressesTheSwitchAndTheReturningFireballHurtsIt() {
        Game.Load(1);
        GameObject dragon = Game.Find("Dragon"), door = Game.Find("SwitchDoor");
        HasHealth health = dragon.GetComponent<HasHealth>();
        HashSet<float> reds = new HashSet<float>();
        // More than 10 distinct red values over 30 frames show the flashing, and the dragon is
        // invincible while it lasts.
        for (int i = 0; i < 30; i++, Game.Run(1)) reds.Add(dragon.GetComponent<SpriteRenderer>().material.color.r);
        Assert.True(reds.Count > 10);
        Assert.True(health.isInvincible);

        // Weapons do not press it.
        Game.Inventory.AddWeapon(Game.Inventory.bow);
        Game.Inventory.AddRupees(1);
        Game.Face(KeyCode.LeftArrow, 26, 59.4f);
        Game.Press(KeyCode.Z);
        Game.Seconds(0.5f);
        Assert.True(door.GetComponent<BoxCollider>().enabled);

        Rigidbody fireball = null;
        // Waits up to five seconds for a moving fireball; it must be the only one and fly straight
        // down at 6.
        for (int i = 0; i < 60 * 5 && (fireball == null || fireball.velocity == Vector3.zero); i++, Game.Run(1)) fireball = Game.All<DragonFire>().Length > 0 ? Game.All<DragonFire>()[0].GetComponent<Rigidbody>() : null;
        Assert.Single(Game.All<DragonFire>());
        Assert.True(fireball.velocity == new Vector3(0, -6));
        Game.Seconds(0.5f);
        // Half a second later the door's collider is off, the dragon can be hurt and its red is
        // steady at 1; the returning fireball then leaves it at 2.5 hp.
        Assert.False(door.GetComponent<BoxCollider>().enabled);
        Assert.False(health.isInvincible);
        Assert.Equal(1f, dragon.GetComponent<SpriteRenderer>().material.color.r);
        Game.Seconds(1.5f);
        Assert.Equal(2.5f, health.hp);
        Assert.Equal(1f, dragon.GetComponent<SpriteRenderer>().material.color.r);
    }

    [Fact]
    public void ArrowKeysSpeedTheFunBallUp() {
        Game.Load(1);
        Rigidbody ball = Game.Find("FunBall").GetComponent<Rigidbody>();
        Game.Place(21.5f, 60.5f);
        Game.Hold(KeyCode.UpArrow, 30);
        // Thirty frames of holding up leave the ball rising at about 0.5 with no sideways speed.
        Assert.Equal(0.5f, ball.velocity.y, 1);
        Assert.Equal(0f, ball.velocity.x);
    }
}
