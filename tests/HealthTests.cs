/*
 * Checks damage and death on both sides: an enemy touching the player, the sword striking an enemy
 * against a wall, an enemy dying with its drop, and the player dying and the level restarting.
 * Each test loads the scene, pins the enemy with Game.Still, then steers the player with held keys
 * for counted frames. Every check is tied to a frame count at 60 frames a second.
 */
using UnityEngine;
using Xunit;

public class HealthTests {
    [Fact]
    public void AnEnemysTouchCostsHalfAHeartKnocksBackAndLeavesThePlayerInvincibleForASecond() {
        Game.Load();
        // The Stalfos stands 1.1 units to the player's right, so eight frames of walking right
        // close the gap and cost half a heart from 3.
        Game.Still("Stalfos", 21, 58.5f);
        Game.Place(19.9f, 58.5f);
        Game.Hold(KeyCode.RightArrow, 8);
        Assert.Equal(2.5f, Game.Health.hp);
        // Knockback pushes the player left, away from the enemy, from 19.9 to past 19.5.
        Assert.True(Game.PlayerObject.transform.position.x < 19.5f);
        Assert.False(Player.player_control);
        Assert.True(Game.Health.isInvincible);
        // The player is put back against the enemy while invincible. Over the next 18 frames the
        // sprite's alpha must dip to 0.25, and hp stays at 2.5, so a second touch costs nothing.
        Game.Place(19.9f, 58.5f);
        float faintest = 1;
        for (int i = 0; i < 18; i++, Game.Run(1)) faintest = System.Math.Min(faintest, Game.PlayerObject.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0.25f, faintest);
        Assert.Equal(2.5f, Game.Health.hp);
        // Control returns 0.3 s later, and invincibility ends after a further 0.6 s.
        Game.Seconds(0.3f);
        Assert.True(Player.player_control);
        Game.Seconds(0.6f);
        Assert.False(Game.Health.isInvincible);
    }

    [Fact]
    public void AnEnemyKnockedBackAgainstAWallStopsOnItsOwnSide() {
        Game.Load();
        GameObject stalfos = Game.Still("Stalfos", 21, 56.5f);
        // The player faces down from three units above the Stalfos, so the sword swings toward it,
        // and it has a wall behind it.
        Game.Face(KeyCode.DownArrow, 21, 59.5f);
        Game.Press(KeyCode.X);
        Game.Seconds(0.7f);
        Assert.Equal(1.5f, stalfos.GetComponent<HasHealth>().hp);
        // The knockback is stopped before the wall, so the position is exactly where it was and
        // the velocity is zero.
        Assert.Equal(new Vector3(21, 56.5f), stalfos.transform.position);
        Assert.Equal(Vector3.zero, stalfos.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void AnEnemyAtNoHpDiesWithItsEffectAndItsDropVanishesLater() {
        // Seed 2 fixes the random sequence, and with it this test expects exactly one rupee to
        // drop.
        Game.Load(seed: 2);
        GameObject stalfos = Game.Still("Stalfos", 21.15f, 58.5f);
        stalfos.GetComponent<HasHealth>().hp = 0.5f;
        Game.Face(KeyCode.RightArrow, 20, 58.5f);
        Game.Press(KeyCode.X);
        Game.Seconds(0.1f);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(stalfos == null);
        Assert.Equal(1, Game.Count("EnemyDeath"));
        Assert.Equal(1, Game.Count("Rupee(Clone)"));
        Game.Seconds(0.5f);
        Assert.Equal(0, Game.Count("EnemyDeath"));
        // The dropped rupee is gone after ten more seconds.
        Game.Seconds(10);
        Assert.Equal(0, Game.Count("Rupee(Clone)"));
    }

    [Fact]
    public void AtNoHpThePlayerDiesTheMusicStopsAndTheLevelStartsAgain() {
        Game.Load();
        // With only half a heart left, the same touch as in the first test takes hp to zero.
        Game.Health.hp = 0.5f;
        Game.Still("Stalfos", 21, 58.5f);
        Game.Place(19.9f, 58.5f);
        Game.Hold(KeyCode.RightArrow, 8);
        Assert.Equal(0f, Game.Health.hp);
        Assert.False(Player.player_control);
        Assert.False(Camera.main.GetComponent<AudioSource>().isPlaying);
        Assert.True(Game.PlayerObject.GetComponent<Animator>().GetBool("Dead"));
        Assert.True(Game.Find("CameraFade").GetComponent<Animator>().GetBool("Dead"));
        // One second in, the death effect exists. By 2.6 s the level has restarted, with hp back
        // at 3 and control and music restored.
        Game.Seconds(1);
        Assert.Equal(1, Game.Count("PlayerDeath"));
        Game.Seconds(1.6f);
        Assert.Equal(3f, Game.Health.hp);
        Assert.True(Player.player_control);
        Assert.True(Camera.main.GetComponent<AudioSource>().isPlaying);
    }
}
