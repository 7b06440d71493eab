/*
 * Drives the game through the Game helper: each test loads the level, places the player, holds or
 * presses keys for whole frames or seconds, then checks inventory counts, health, the HUD under
 * /Canvas/ScorePanel and enemy components, covering pickups, count limits, the Alpha1 cheat, the
 * heart display and the freezing clock.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CollectTests {
    /// <summary>
    /// Reads each child of the Hearts panel in transform order and returns its animator's
    /// hp_in_heart value, so 1, 0.5 and 0 stand for a full, half and empty heart.
    /// </summary>
    static float[] Hearts() => Game.Find("/Canvas/ScorePanel/Hearts").transform.Cast<Transform>()
        .Select(h => h.GetComponent<Animator>().GetFloat("hp_in_heart")).ToArray();

    [Fact]
    public void WalkingOntoARupeeCollectsIt() {
        Game.Load();
        int rupees = Game.Count("rupee");
        Game.Place(18, 61.5f);
        Game.Hold(KeyCode.RightArrow, 10);
        Assert.Equal(1, Game.Inventory.GetRupees());
        Assert.Equal(rupees - 1, Game.Count("rupee"));
    }

    [Fact]
    public void EachItemDoesItsPartAndTheHudCountersShowTheCounts() {
        Game.Load();
        // Starting half a heart short, the walk leaves hp at 3 while max_hp reads 4, so hp is not
        // topped up to the raised maximum.
        Game.Health.hp = 2.5f;
        Game.Place(18, 61.5f);
        Game.Hold(KeyCode.RightArrow, 165);
        Assert.Equal(3, Game.Inventory.GetRupees());
        Assert.Equal(1, Game.Inventory.GetKeys());
        Assert.Equal(4, Game.Inventory.GetBombs());
        Assert.Equal("Bomb", Game.Inventory.weaponB.name);
        Game.Press(KeyCode.Space);
        Assert.Equal("Boomerang", Game.Inventory.weaponB.name);
        Assert.Equal(3f, Game.Health.hp);
        Assert.Equal(4f, Game.Health.max_hp);
        Assert.Equal(new[] { "X 3", "X 1", "X 4" }, new[] { "Rupees", "Keys", "Bombs" }.Select(n => Game.Find("/Canvas/ScorePanel/" + n).GetComponent<UnityEngine.UI.Text>().text));

        Game.Place(25, 57.5f);
        Game.Hold(KeyCode.RightArrow, 30);
        Assert.True(Game.Find("/Canvas/ScorePanel/Map").activeSelf);
        Assert.True(Game.Find("/Canvas/ScorePanel/BossLocation").activeSelf);

        // The triforce fills the hearts and starts the level again three seconds later.
        Game.Health.hp = 1;
        // The triforce prefab comes from the first SpawnRoom that holds it and is dropped one tile
        // right of where the player is then placed.
        Object.Instantiate(Game.All<SpawnRoom>().Select(r => r.item).First(i => i != null && i.name == "Triforce"), new Vector3(21, 58.5f), Quaternion.identity);
        Game.Place(20, 58.5f);
        Game.Hold(KeyCode.RightArrow, 5);
        Assert.Equal(4f, Game.Health.hp);
        // At 2.9 s after the pickup nothing is reset yet; 0.2 s later, past three seconds, rupees
        // are back to 0 and max_hp to 3.
        Game.Seconds(2.9f);
        Assert.Equal(3, Game.Inventory.GetRupees());
        Game.Seconds(0.2f);
        Assert.Equal(0, Game.Inventory.GetRupees());
        Assert.Equal(3f, Game.Health.max_hp);
    }

    [Fact]
    public void CountsStopAt255AndNeverGoBelowNothing() {
        Game.Load();
        Inventory inventory = Game.Inventory;
        // 64 × 4 = 256 bombs, one over the cap, so the count must stop at 255.
        for (int i = 0; i < 64; i++) inventory.AddBombs(4);
        inventory.AddRupees(300);
        Assert.Equal(255, inventory.GetBombs());
        // Taking 400 rupees from the capped count and a key from none both stop at 0 instead of
        // going negative.
        inventory.SubtractRupees(400);
        inventory.SubtractKeys(1);
        Assert.Equal(0, inventory.GetRupees());
        Assert.Equal(0, inventory.GetKeys());
    }

    [Fact]
    public void TheCheatMaxesTheCountsKeepsTheHeartsFullAndGivesItAllBack() {
        Game.Load();
        // Alpha1 toggles a cheat: switched on, all three counts go to 255, bombs are equipped and
        // hp refills within a frame; switched off, the counts go to 0 and hp stays where it was
        // set.
        Game.Press(KeyCode.Alpha1);
        Assert.Equal(new[] { 255, 255, 255 }, new[] { Game.Inventory.GetRupees(), Game.Inventory.GetBombs(), Game.Inventory.GetKeys() });
        Assert.Equal("Bomb", Game.Inventory.weaponB.name);
        Assert.True(Game.Find("/Canvas/ScorePanel/B/Bomb").activeSelf);
        Game.Health.hp = 1;
        Game.Run(1);
        Assert.Equal(3f, Game.Health.hp);
        Game.Press(KeyCode.Alpha1);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { Game.Inventory.GetRupees(), Game.Inventory.GetBombs(), Game.Inventory.GetKeys() });
        Assert.False(Game.Find("/Canvas/ScorePanel/B/Bomb").activeSelf);
        Game.Health.hp = 1;
        Game.Run(1);
        Assert.Equal(1f, Game.Health.hp);
    }

    [Fact]
    public void TheHudShowsAHeartPerMaxHpFullHalfOrEmpty() {
        Game.Load();
        Assert.Equal(new[] { 1f, 1f, 1f }, Hearts());
        Game.Health.hp = 1.5f;
        Game.Run(2);
        Assert.Equal(new[] { 1f, 0.5f, 0f }, Hearts());
        // A fourth container plus two hearts takes 1.5 to 3.5, shown as three full hearts and a
        // half.
        Game.Health.AddHeartContainer(1);
        Game.Health.AddHearts(2);
        Game.Run(2);
        Assert.Equal(new[] { 1f, 1f, 1f, 0.5f }, Hearts());
    }

    [Fact]
    public void HeartsNeverFillPastTheMaximum() {
        Game.Load();
        Game.Health.hp = 2;
        Game.Health.AddHearts(5);
        Assert.Equal(3f, Game.Health.hp);
    }

    [Fact]
    public void TheClockFreezesTheEnemiesInTheRoomForFiveSeconds() {
        Game.Load();
        Game.Look(39.5f, 61);
        Game.Place(42, 62.5f);
        Game.Run(2);
        EnemyMovement[] enemies = Game.All<StalfosMovement>();
        Assert.Equal(2, enemies.Length);
        GameObject gel = Game.Spawn("Gel", 39, 57.5f);
        Game.Hold(KeyCode.RightArrow, 20);
        Assert.All(enemies, e => Assert.False(e.enabled));
        // Still frozen at 4.5 s, the Stalfos are enabled again at 5 s, and the hand-spawned gel
        // must be moving once that time is over.
        Game.Seconds(4.5f);
        Assert.All(enemies, e => Assert.False(e.enabled));
        Game.Seconds(0.5f);
        Assert.All(enemies, e => Assert.True(e.enabled));
        Vector3 frozen = gel.transform.position;
        Game.Seconds(2);
        Assert.NotEqual(frozen, gel.transform.position);
    }
}
