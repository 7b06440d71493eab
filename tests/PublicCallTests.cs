/*
 * Runs the shake, a plain Weapon's Use and EnemyUse coroutines, and the fun ball's collision
 * callbacks, each in a scene built from code. Build registers a single scene named Test whose
 * content is the given action. It loads that scene and runs one frame so the components have
 * started before the test acts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The calls that other scripts make: each gets the smallest scene of its own.
public class PublicCallTests {
    /// <summary>
    /// Game.Load calls SetScenes with the build order every time, so later tests start from the
    /// full scene list again.
    /// </summary>
    static void Build(System.Action build) {
        Engine.SetScenes(("Test", build));
        SceneManager.LoadScene("Test");
        Game.Run(1);
    }

    [Fact]
    public void AShakeJumpsTheObjectAboutWithinTheRadiusThenPutsItBack() {
        Build(() => {
            GameObject holder = new GameObject("Holder");
            holder.transform.position = new Vector3(5, 5, 0);
            new GameObject("Shaker").AddComponent<ScreenShakeEffect>().transform.parent = holder.transform;
        });
        Transform shaker = GameObject.Find("Shaker").transform;
        // For 25 frames after Shake(0.5, 0.3), the local offset lies on the radius 0.3 circle to
        // three places and takes more than 20 distinct values.
        ScreenShakeEffect.Shake(0.5f, 0.3f);
        HashSet<Vector3> places = new HashSet<Vector3>();
        for (int i = 0; i < 25; i++) {
            Assert.Equal(0.3f, shaker.localPosition.magnitude, 3);
            places.Add(shaker.localPosition);
            Game.Run(1);
        }
        Assert.True(places.Count > 20);
        // Ten more frames bring the total to 35 frames, past the 30 that 0.5 s takes, so the child
        // is back at its parent's 5, 5.
        Game.Run(10);
        Assert.Equal(new Vector3(5, 5, 0), shaker.position);
    }

    [Fact]
    public void APlainWeaponShowsItsPrefabBeforeThePlayerOrAtTheEnemyForATenthOfASecond() {
        Weapon weapon = null;
        MonoBehaviour holder = null;
        Build(() => {
            weapon = new GameObject("Weapon").AddComponent<Weapon>();
            weapon.prefab = Engine.Asset("Shown");
            weapon.transform.position = new Vector3(7, 3, 0);
            // IsEffect serves here only as a MonoBehaviour to run the coroutines on.
            holder = new GameObject("Holder").AddComponent<IsEffect>();
        });
        // Player state is static, so it is set by hand. At 1, 1 facing north, the prefab shows 0.6
        // above and 0.1 left of the player, at 0.9, 1.6.
        Player.location = new Vector3(1, 1, 0);
        Player.direction = Player.Direction.North;
        holder.StartCoroutine(weapon.Use());
        // Use takes control away at once, before any frame has run.
        Assert.False(Player.player_control);
        Game.Seconds(0.07f);
        Assert.Equal(new Vector3(0.9f, 1.6f), GameObject.Find("Shown(Clone)").transform.position);
        // By 0.17 s the shown copy is destroyed and control is back.
        Game.Seconds(0.1f);
        Assert.Null(GameObject.Find("Shown(Clone)"));
        Assert.True(Player.player_control);

        // EnemyUse with null shows the prefab at the weapon's own position, 7, 3.
        holder.StartCoroutine(weapon.EnemyUse(null));
        Game.Seconds(0.07f);
        Assert.Equal(new Vector3(7, 3), GameObject.Find("Shown(Clone)").transform.position);
        Game.Seconds(0.1f);
        Assert.Null(GameObject.Find("Shown(Clone)"));
    }

    [Fact]
    public void EachCollisionOfTheFunBallGoesToEveryCallbackInOrder() {
        // The ball starts at the origin moving 2 units a second toward a wall two units away.
        // Within one second it hits the wall once, and the callbacks hear it in the order they
        // were added.
        Build(() => {
            GameObject ball = new GameObject("Ball");
            ball.AddComponent<Rigidbody>().velocity = new Vector3(2, 0, 0);
            ball.AddComponent<BoxCollider>();
            ball.AddComponent<EECS494FunBallController>();
            GameObject wall = new GameObject("Wall");
            wall.transform.position = new Vector3(2, 0, 0);
            wall.AddComponent<BoxCollider>();
        });
        List<string> heard = new List<string>();
        EECS494FunBallController controller = GameObject.Find("Ball").GetComponent<EECS494FunBallController>();
        controller.collision_callbacks.Add(c => heard.Add("first " + c.gameObject.name));
        controller.collision_callbacks.Add(c => heard.Add("second " + c.gameObject.name));
        Game.Seconds(1);
        Assert.Equal(new[] { "first Wall", "second Wall" }, heard);
    }
}
