/*
 * Checks how each enemy moves and attacks: Stalfos, Keese, Gel, Goriya, blade trap, dragon and the
 * wall hands with their SpawnerManager. Several tests pin the enemy to one spot every frame so its
 * velocity can be sampled without walls interfering, and pass a seed to Game.Load so random
 * choices repeat. The Gel tests reach its private forwardVector and ChooseDirection through
 * reflection, and the Alpha1 cheat keeps the player's hearts full where he must take hits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyTests {
    static Vector3 Velocity(GameObject g) => g.GetComponent<Rigidbody>().velocity;

    [Fact]
    public void AStalfosWalksAlongOneAxisTurningEverySecondAndABlockTurnsItBack() {
        Game.Load();
        GameObject stalfos = Game.Spawn("Stalfos", 22, 59.5f);
        HashSet<Vector3> headings = new HashSet<Vector3>();
        for (int i = 0; i < 8; i++) {
            // Each of the 8 samples follows 60 pinned frames at (23.5, 59.5); the velocity must be
            // 3 along a single axis, and more than one distinct heading shows that it turned.
            for (int f = 0; f < 60; f++, Game.Run(1)) stalfos.transform.position = new Vector3(23.5f, 59.5f);
            Vector3 v = Velocity(stalfos);
            Assert.Equal(3f, v.magnitude, 3);
            Assert.True(v.x == 0 || v.y == 0);
            headings.Add(v);
        }
        Assert.True(headings.Count > 1);

        // A second Stalfos is set heading west at 3 from (38.5, 59.5); after 0.4 s it must be
        // heading east at 3, turned back by a block.
        GameObject bumper = Game.Spawn("Stalfos", 38.5f, 59.5f);
        Game.Run(1);
        bumper.transform.position = new Vector3(38.5f, 59.5f);
        bumper.GetComponent<Rigidbody>().velocity = new Vector3(-3, 0);
        Game.Seconds(0.4f);
        Assert.Equal(new Vector3(3, 0), Velocity(bumper));
    }

    [Fact]
    public void AKeeseSpeedsUpFliesStraightOrDiagonallyAndSlowsToARest() {
        Game.Load(seed: 4);
        GameObject keese = Game.Spawn("Keese", 23, 59.5f);
        List<float> speeds = new List<float>();
        for (int i = 0; i < 60 * 16; i++) {
            Game.Run(1);
            keese.transform.position = new Vector3(23, 59.5f);
            Vector3 v = Velocity(keese);
            // A moving Keese goes along an axis or on a diagonal, where |x| and |y| match to
            // within 0.001.
            if (v.magnitude > 0) Assert.True(v.x == 0 || v.y == 0 || System.Math.Abs(System.Math.Abs(v.x) - System.Math.Abs(v.y)) < 1e-3);
            speeds.Add(v.magnitude);
        }
        // The top speed of 3.5 comes only after more than 30 slower moving frames, so it speeds up
        // gradually, and a later frame drops to 0.6 or less as it slows down.
        int fastest = speeds.IndexOf(speeds.Max());
        Assert.Equal(3.5f, speeds[fastest], 2);
        Assert.True(speeds.Take(fastest).Count(s => s > 0 && s < 3) > 30);
        Assert.InRange(speeds.Skip(fastest).Min(), 0, 0.6f);
    }

    [Fact]
    public void AGelHopsFromTileToTileAndSlidesBackWhenItTouchesThePlayer() {
        Game.Load(seed: 5);
        GameObject gel = Game.Spawn("Gel", 22, 59.5f);
        Vector3 last = gel.transform.position;
        int hops = 0;
        for (int i = 0; i < 60 * 8; i++) {
            Game.Run(1);
            Vector3 at = gel.transform.position;
            // A frame without movement is a rest; it must sit a whole number of tiles from the
            // spawn point and inside the room, x 18 to 29 and y 56.5 to 62.5.
            if (at == last) {
                Assert.Equal(System.Math.Round(at.x - 22), at.x - 22, 3);
                Assert.Equal(System.Math.Round(at.y - 59.5f), at.y - 59.5f, 3);
                Assert.InRange(at.x, 18, 29);
                Assert.InRange(at.y, 56.5f, 62.5f);
            } else hops++;
            last = at;
        }
        Assert.True(hops > 10);

        // Touched by the player on its way, it goes back to the tile it left.
        Vector3 from = gel.transform.position;
        // Runs until a frame moves the gel; from then holds its position on the frame before, the
        // tile it is leaving, and heading is the unit direction of the hop.
        for (int i = 0; i < 600 && gel.transform.position == from; i++) {
            from = gel.transform.position;
            Game.Run(1);
        }
        Vector3 heading = (gel.transform.position - from).normalized;
        Game.Press(KeyCode.Alpha1);
        // The player stands 1.6 units along the hop from that tile, in the gel's path.
        Game.Place(from.x + heading.x * 1.6f, from.y + heading.y * 1.6f);
        // The player keeps walking into it as it slides back: that is one hit, and it turns once.
        KeyCode towards = heading.x > 0.5f ? KeyCode.LeftArrow : heading.x < -0.5f ? KeyCode.RightArrow : heading.y > 0.5f ? KeyCode.DownArrow : KeyCode.UpArrow;
        // Reads forwardVector each frame until the gel is back on from, at most 40 frames.
        FieldInfo forward = typeof(GelMovement).GetField("forwardVector", BindingFlags.NonPublic | BindingFlags.Instance);
        List<Vector3> headings = new List<Vector3>();
        bool back = false;
        Engine.Hold(towards);
        for (int i = 0; i < 40 && !back; i++, Game.Run(1)) {
            back = gel.transform.position == from;
            if (!back) headings.Add((Vector3)forward.GetValue(gel.GetComponent<GelMovement>()));
        }
        Engine.Release(towards);
        Assert.True(back);
        // Once the heading flips to the reverse of the hop it stays that way, and it must flip at
        // least once, so the repeated contact turns it only once.
        Assert.All(headings.SkipWhile(h => h != -heading), h => Assert.True(h == -heading));
        Assert.Contains(headings, h => h == -heading);
    }

    [Fact]
    public void AGelSharesTheWeightOfBlockedWaysAmongTheFreeOnes() {
        Game.Load();
        GameObject gel = Game.Spawn("Gel", 23, 62.5f);
        GelMovement movement = gel.GetComponent<GelMovement>();
        typeof(GelMovement).GetField("forwardVector", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(movement, Vector3.up);
        MethodInfo choose = typeof(GelMovement).GetMethod("ChooseDirection", BindingFlags.NonPublic | BindingFlags.Instance);
        // The test expects the draw to cover back first: with back at 0.04, 0.03 gives down and
        // 0.05 does not, and the sides split the rest at 0.52, so 0.3 and 0.99 give different
        // sides.
        Vector3 Choose(float draw) => (Vector3)choose.Invoke(movement, new object[] { draw });
        // Up is the wall: back keeps 0.04, left and right 0.48 each.
        Assert.True(Choose(0.03f) == Vector3.down);
        Assert.True(Choose(0.05f) != Vector3.down);
        Assert.NotEqual(Vector3.zero, Choose(0.99f));
        Assert.NotEqual(Choose(0.3f), Choose(0.99f));
    }

    [Fact]
    public void AGoriyaThrowsItsBoomerangAheadAndItComesBackAndHurtsThePlayer() {
        Game.Load(seed: 6);
        GameObject goriya = Game.Spawn("Goriya", 23.5f, 59.5f);
        Game.Place(18, 56.5f);
        Transform thrown = null;
        for (int i = 0; i < 60 * 20 && thrown == null; i++) {
            Game.Run(1);
            thrown = Game.All<Transform>().FirstOrDefault(t => t.name == "enemy_boomerang(Clone)");
        }
        // Once its boomerang exists the Goriya stands still; the player, put three units ahead
        // along the throw, loses half a heart within 0.5 s.
        Assert.NotNull(thrown);
        Assert.Equal(Vector3.zero, Velocity(goriya));
        Vector3 ahead = (thrown.position - goriya.transform.position).normalized;
        Game.Place(goriya.transform.position.x + ahead.x * 3, goriya.transform.position.y + ahead.y * 3);
        Game.Seconds(0.5f);
        Assert.Equal(2.5f, Game.Health.hp);
        Vector3 start = thrown.position;
        // Follows the boomerang frame by frame until it is destroyed; its last position is about
        // one unit from the Goriya, where it is caught.
        for (int i = 0; i < 60 && thrown != null; i++) {
            start = thrown.position;
            Game.Run(1);
        }
        Assert.True(thrown == null);
        Assert.Equal(1f, Vector3.Distance(start, goriya.transform.position), 1);
    }

    [Fact]
    public void ABladeTrapChargesWhenThePlayerLinesUpAndGoesBackAtHalfSpeed() {
        Game.Load();
        Game.Look(55.5f, 61);
        Game.Place(55, 59.5f);
        Game.Run(2);
        GameObject trap = Game.All<BladeTrapMovement>().First(t => t.transform.position == new Vector3(51, 57.5f)).gameObject;
        Game.Find("Dragon").SetActive(false);
        Game.Seconds(1);
        Assert.Equal(new Vector3(51, 57.5f), trap.transform.position);
        // Lining up in the trap's column starts the charge straight up at 6.
        Game.Place(51.5f, 60.5f);
        Assert.Equal(new Vector3(0, 6), Velocity(trap));
        Game.Place(55, 59.5f);
        // At 6 for 0.85 s it would reach 57.5 + 5.1 = 62.6, so it must have stopped near 62.5;
        // coming back at 3, one second brings it to about 59.5, and 0.8 s more returns it to
        // exactly 57.5.
        Game.Seconds(0.85f);
        Assert.InRange(trap.transform.position.y, 62.3f, 62.5f);
        Game.Seconds(1);
        Assert.InRange(trap.transform.position.y, 59, 60.5f);
        Game.Seconds(0.8f);
        Assert.Equal(new Vector3(51, 57.5f), trap.transform.position);
    }

    [Fact]
    public void ADragonWandersAndBreathesAFanOfFireballsAtThePlayerThatBurnAndStopAtFireWalls() {
        Game.Load();
        Game.Look(55.5f, 61);
        Game.Place(55, 59.5f);
        GameObject dragon = null;
        for (int i = 0; i < 6; i++) {
            Game.Run(1);
            dragon ??= Game.Find("Dragon");
        }
        // Held in place, it still walks, and its aim is measured from where it stands.
        dragon.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
        HashSet<string> sprites = new HashSet<string>();
        Rigidbody[] fire = null;
        // Runs for up to five seconds until three fireballs exist and all move, checking each
        // frame that the held dragon still reports walking at 3 along x and noting its sprite
        // names.
        for (int i = 0; i < 60 * 5 && (fire == null || fire.Length < 3 || fire.Any(f => f.velocity == Vector3.zero)); i++) {
            Game.Run(1);
            Assert.Equal(0f, Velocity(dragon).y);
            Assert.Equal(3f, System.Math.Abs(Velocity(dragon).x));
            sprites.Add(dragon.GetComponent<SpriteRenderer>().sprite.name);
            fire = Game.All<DragonFire>().Select(f => f.GetComponent<Rigidbody>()).ToArray();
        }
        Assert.True(sprites.Count >= 4);
        Assert.Equal(3, fire.Length);
        Vector3 toPlayer = (Player.location - dragon.GetComponent<DragonMovement>().fireballSpawnPosition.transform.position).normalized;
        // Angles are taken from the line between the spawn point and the player and then sorted:
        // the nearest shot is within 10 degrees and the other two lie the same 5 to 15 degrees
        // beyond it, a symmetric fan at speed 6.
        float[] angles = fire.Select(f => Vector3.Angle(toPlayer, f.velocity)).OrderBy(a => a).ToArray();
        Assert.True(angles[0] < 10);
        Assert.Equal(angles[1] - angles[0], angles[2] - angles[0], 1);
        Assert.InRange(angles[1] - angles[0], 5, 15);
        Assert.All(fire, f => Assert.Equal(6f, f.velocity.magnitude, 2));

        Game.Seconds(3);
        Assert.True(Game.Health.hp < 3);
        Assert.All(fire, f => Assert.True(f == null));

        // One volley at a time, two seconds or more apart.
        Game.Press(KeyCode.Alpha1);
        HashSet<DragonFire> seen = new HashSet<DragonFire>(Game.All<DragonFire>());
        List<float> volleys = new List<float>();
        for (int i = 0; i < 60 * 10; i++, Game.Run(1)) {
            // A frame that adds any unseen DragonFire counts as one volley, and consecutive
            // volleys must be at least two seconds apart.
            if (Game.All<DragonFire>().Count(f => seen.Add(f)) > 0) volleys.Add(Time.time);
        }
        Assert.True(volleys.Count >= 2);
        Assert.All(volleys.Zip(volleys.Skip(1)), v => Assert.True(v.Second - v.First >= 2));
    }

    [Fact]
    public void HandsComeOutOfTheWallBesideThePlayerOneAfterAnotherAndOneCarriesHimOff() {
        Game.Load();
        Game.Look(55.5f, 72);
        Game.Place(52, 68.5f);
        Game.Run(3);
        WallMasterMovement[] hands = Game.All<WallMasterMovement>();
        // After three frames exactly one hand is away from the origin, two to three units to the
        // side of the player's x.
        Assert.Single(hands, h => h.transform.position != Vector3.zero);
        Assert.InRange(System.Math.Abs(hands.Single(h => h.transform.position != Vector3.zero).transform.position.x - 52), 1.9f, 3.1f);
        // Waits up to two seconds for the player to be parented to a hand; while carried he sits
        // on it with no control and no collider, and after 3.5 s he is let go at (20, 58.5).
        for (int i = 0; i < 120 && Game.PlayerObject.transform.parent == null; i++) Game.Run(1);
        Transform carrier = Game.PlayerObject.transform.parent;
        Assert.NotNull(carrier);
        Assert.Equal(carrier.position, Game.PlayerObject.transform.position);
        Assert.False(Player.player_control);
        Assert.False(Game.PlayerObject.GetComponent<CapsuleCollider>().enabled);
        Game.Seconds(0.5f);
        Assert.Equal(carrier.position, Game.PlayerObject.transform.position);
        Game.Seconds(3);
        Assert.Null(Game.PlayerObject.transform.parent);
        Assert.Equal(new Vector3(20, 58.5f), Game.PlayerObject.transform.position);
    }

    [Fact]
    public void TheNextHandOutSkipsThoseThatAreGone() {
        Game.Load();
        SpawnerManager manager = Game.All<SpawnerManager>().Single();
        List<WallMasterMovement> hands = manager.GiveEnemyList();
        Object.Destroy(hands[1].gameObject);
        // The frame lets the destroy go through; the next ready hand then skips the second one,
        // and once the third is spawned it wraps round to the first.
        Game.Run(1);
        Assert.Same(hands[2], manager.GetCurrentEnemyReady());
        manager.NewEnemySpawned(hands[2]);
        Assert.Same(hands[0], manager.GetCurrentEnemyReady());
        Assert.True(manager.MoreThanOne());
    }
}
