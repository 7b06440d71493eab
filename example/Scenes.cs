/*
 * Each builder runs inside the engine's scene load and creates that scene's objects directly.
 * Common comes first: it makes the camera, the HUD tree that Program.Status reads by path, the
 * player, and a Prefabs set of asset templates. The room code then places walls, doors, triggers
 * and enemies at coordinates mostly worked out from each room's centre. The helpers at the end
 * share one pattern: Make creates a scene object at a world position, Asset creates a template
 * that is not live, and Add attaches a component and fills its fields through a callback. Rooms
 * sit 16 units apart in x and 11 in y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Builds the game's two scenes in code, as the engine would load them: it places the objects, makes the
// prefab assets and sets the fields. Rooms are 16 x 11 units; a room whose camera stands at (cx, cy) is
// walkable inside x cx-6..cx+6 and y cy-5..cy+2, the part of the screen below the HUD.
public static class Scenes {
    public const string First = "Zelda"; // the name that Player.cs loads from the second scene
    public const string Second = "CustomLevel";
    /// <summary>
    /// Program passes this to Engine.SetScenes and loads index 0, so Dungeon is the starting scene;
    /// each Action builds its scene when that scene is loaded.
    /// </summary>
    public static readonly (string, Action)[] BuildOrder = { (First, Dungeon), (Second, CustomLevel) };

    // ---------------------------------------------------------------- scene 1: the dungeon
    static void Dungeon() {
        // The player starts at (20, 58.5) and the camera at room A's centre (23.5, 61).
        Prefabs p = Common(20, 58.5f, 23.5f, 61);

        // A: the first room, with the items, a bombable wall and the stairs to the hidden room.
        Room(23.5f, 61, "NEW");
        string[] items = { "rupee", "rupee", "rupee", "key", "", "", "bomb", "boomerang", "heart", "heart_container" };
        // Items go in a row at y 61.5 with x = 19 + index, and empty entries leave gaps: rupees at
        // 19 to 21, the key at 22, nothing at 23 and 24, then bomb 25, boomerang 26, heart 27 and
        // heart_container 28.
        for (int i = 0; i < items.Length; i++) {
            if (items[i] != "") Pickup(Make(items[i], 19 + i, 61.5f), items[i]);
        }
        Pickup(Make("map", 26, 57.5f), "map");
        Pickup(Make("compass", 27, 57.5f), "compass");
        // Room A has gaps north, east and west, and the cracked wall fills the west gap at (17,
        // 59.5). The walls at (15, 59.5), (16, 58.5) and (16, 60.5) close a one-tile pocket at
        // (16, 59.5) around the rupee behind it.
        GameObject cracked = Wall(17, 59.5f, 1, 1);
        cracked.name = "CrackedWall";
        cracked.Add<IsBombable>(b => { b.doorPieces.Add(cracked); b.doorSprites.Add(new Sprite("opening")); });
        Wall(15, 59.5f, 1, 1);
        Wall(16, 58.5f, 1, 1);
        Wall(16, 60.5f, 1, 1);
        Pickup(Make("rupee", 16, 59.5f), "rupee");
        // The stairs are a trigger with a fading RoomTransition; the return trigger in the hidden
        // room also sets exiting.
        Make("Stairs", 29, 62.5f).Box(true).Add<RoomTransition>(t => { t.fadeScreen = true; t.transitionSound = Clip("stairs"); });

        // The hidden room that the stairs lead to, with the bow.
        Wall(23.5f, 83, 14, 1);
        // Walls at y 83 and 85, capped at x 17.5 and 30, leave a single corridor along y 84
        // between x 18 and 29.5, above all the other rooms.
        Wall(23.5f, 85, 14, 1);
        Wall(17.5f, 84, 1, 1);
        Wall(30, 84, 1, 1);
        Pickup(Make("bow", 24, 84), "bow_pickup");
        Make("StairsUp", 28, 84).Box(true).Add<RoomTransition>(t => { t.fadeScreen = true; t.exiting = true; t.transitionSound = Clip("stairs"); });

        // The locked door north of A.
        GameObject locked = Door("LockedDoor", 23.5f, 63.5f, true);
        // The locked door fills A's north gap: the north wall halves, 6.5 wide at x 19.75 and
        // 27.25, leave exactly 23..24 open, centred on 23.5.
        locked.Add<LockedDoors>(d => { d.doorPieces.Add(locked); d.doorSprites.Add(new Sprite("door_open")); d.doorUnlockingClip = Clip("unlock"); });
        // These passages lead from A north to C and east to B.
        Passage(23.5f, 61, Player.Direction.North);
        Passage(23.5f, 61, Player.Direction.East);

        // B: Stalfos that spawn when the player comes in; one carries the key; the doors shut until all are dead.
        Room(39.5f, 61, "EW");
        // B is A moved 16 units east, the spacing an east Passage assumes, since it puts its
        // trigger at cx + 8.
        SpawnRoom b = SpawnRoomAt(39.5f, 61, p.Stalfos, p.Stalfos);
        b.enemyContainsKey = true;
        b.item = p.Key;
        b.isTrapRoom = true;
        // The trap doors go in B's west and east gaps, at cx ∓ 6.5 and cy - 1.5. They start open
        // with the collider off, and each gets one shut and one open sprite, added together.
        foreach (float x in new[] { 33f, 46f }) {
            b.doorPieces.Add(Door("TrapDoor", x, 59.5f, false));
            b.lockedDoorSprites.Add(new Sprite("door_shut"));
            b.openDoorSprites.Add(new Sprite("door_open"));
        }
        // (37, 59.5) is already a floor tile made by SpawnRoomAt, so Floor reuses it. That tile
        // gets a sprite, a solid box and EnemyBlock; no second object is made.
        Floor(b, 37, 59.5f).Box(false).Add<EnemyBlock>();
        Floor(b, 42, 59.5f).Box(false).Add<EnemyBlock>();
        Pickup(Make("clock", 44, 62.5f), "clock");
        Passage(39.5f, 61, Player.Direction.East);

        // E: blade traps and a dragon, placed and switched on while the player is in the room.
        Room(55.5f, 61, "W", "Blocks", true);
        // Room E opens only to the west and is built on the Blocks layer, with every wall a
        // FireWall.
        List<GameObject> placed = new List<GameObject> {
            p.BladeTrap(51, 57.5f), p.BladeTrap(60, 57.5f), p.Dragon(59, 61.5f, p.Fireball(false), false)
        };
        // A FireWall trigger also stands in E's west gap at (49, 59.5).
        Make("FireWall", 49, 59.5f).Box(true).Add<FireWall>();
        SpawnRoom e = SpawnRoomAt(55.5f, 61);
        // Each one is deactivated before it joins SpawnRoom's list, so all of them start inactive
        // in the scene.
        foreach (GameObject g in placed) {
            g.SetActive(false);
            e.enemies.Add(g);
        }

        // C: a push block, a switch that opens the east door, and an old man who switches it back on.
        Room(23.5f, 72, "SE");
        // C is A moved 11 units north, with gaps south and east.
        Make("Block", 21, 69.5f).Box(false).Add<SpriteRenderer>().gameObject.Add<IsPushable>();
        // The switch door shuts C's east gap at (30, 70.5). IsSwitch names the switch itself as
        // its offSwitch, and the old man's TypeText holds the same object.
        GameObject switchDoor = Door("SwitchDoor", 30, 70.5f, true);
        GameObject floorSwitch = Make("Switch", 26, 68.5f).Box(true);
        floorSwitch.Add<Animator>();
        floorSwitch.Add<IsSwitch>(s => {
            s.door = switchDoor;
            s.offSwitch = floorSwitch;
            s.doorPieces.Add(switchDoor);
            s.doorSprites.Add(new Sprite("door_open"));
            s.doorUnlockingClip = Clip("unlock");
        });
        // ResetRoom stands just inside the south gap, where the wall is at y 66.5, and its list
        // holds the block and the switch. Find runs at build time, so the block must already exist
        // and be the only object named Block in this scene.
        Make("ResetRoom", 23.5f, 67.5f).Box(true).Add<ResetRoom>(r => r.list = new List<GameObject> { GameObject.Find("Block"), floorSwitch });
        Make("OldMan", 20, 73.5f).Box(true).Add<TypeText>(t => {
            t.text = "THE HANDS IN THE EAST WALL TAKE THE UNWARY.";
            t.offSwitch = floorSwitch;
            t.typeSound = Clip("type", 0.05f);
        });
        Passage(23.5f, 72, Player.Direction.East);

        // D: Keese, Gel and a Goriya; the triforce appears when all are dead.
        Room(39.5f, 72, "WE");
        SpawnRoom d = SpawnRoomAt(39.5f, 72, p.Keese, p.Gel, p.Goriya);
        d.roomContainsItem = true;
        d.item = p.Triforce;
        // The triforce's spot is ItemLocation, a child of the spawn room at (39, 70.5).
        d.itemLocation = Make("ItemLocation", 39, 70.5f, d.transform).transform;
        Passage(39.5f, 72, Player.Direction.East);

        // G: wall masters come out of the south wall while the player walks beside it.
        Room(55.5f, 72, "W");
        // The manager holds the hand template and a quantity of 3.
        SpawnerManager manager = Make("WallMasters", 55.5f, 72).Add<SpawnerManager>(m => { m.enemy = p.WallMaster; m.enemyQuantity = 3; });
        // The spawn zone is a 12 by 2 trigger centred at (55.5, 68). It covers x 49.5..61.5 and y
        // 67..69, the strip just inside the south wall at 66.5.
        GameObject zone = Make("WallMasterSpawner", 55.5f, 68, null, "Untagged", "Default", 12, 2).Box(true);
        zone.Add<EnemySpawner>(s => {
            s.spawnLocation = Player.Direction.South;
            s.spawnerManager = manager;
            // Hands start on the south wall line at (55.5, 66.5), as a child of the zone.
            s.enemySpawnLocation = Make("HandStart", 55.5f, 66.5f, zone.transform).transform;
            s.defaultSprites = Sprites("hand", 2);
            s.flippedSprites = Sprites("hand_flipped", 2);
        });
    }

    // ---------------------------------------------------------------- scene 2: the custom level
    static void CustomLevel() {
        // This uses the same room spot as the dungeon's room A, with the player at (21.5, 59.5)
        // and only an east gap.
        Prefabs p = Common(21.5f, 59.5f, 23.5f, 61);
        Room(23.5f, 61, "E");

        // Bumpers facing up, right, down and left.
        float[][] bumpers = { new[] { 19f, 57.5f, 0 }, new[] { 25f, 57.5f, -90 }, new[] { 19f, 61.5f, 180 }, new[] { 28f, 61.5f, 90 } };
        // Each entry is x, y and the z rotation in degrees. Positive z turns counterclockwise, so
        // -90 turns an upward bumper to face right.
        foreach (float[] at in bumpers) {
            GameObject bumper = Make("Bumper", at[0], at[1]).Box(false);
            bumper.transform.rotation = Quaternion.Euler(0, 0, at[2]);
            bumper.Add<SpriteRenderer>();
            bumper.Add<Animator>();
            bumper.Add<Bouncy>(c => c.slime_sound = Clip("slime"));
        }

        // The puzzle: a dragon that looks invincible shoots straight down through a switch that only fire
        // presses; the block below turns the fireball back, and it hurts the dragon once the switch is down.
        GameObject dragon = p.Dragon(23, 62.5f, p.Fireball(true), true);
        // FireWall blocks on the Blocks layer flank the dragon at x 22 and 24.
        Wall(22, 62.5f, 1, 1, "Blocks", true);
        Wall(24, 62.5f, 1, 1, "Blocks", true);
        // This door shuts the east gap at (30, 59.5).
        GameObject door = Door("SwitchDoor", 30, 59.5f, true);
        GameObject fireSwitch = Make("FireSwitch", 23, 59.5f).Box(true);
        fireSwitch.Add<Animator>();
        fireSwitch.Add<IsSwitch>(s => {
            s.door = door;
            s.doorPieces.Add(door);
            s.doorSprites.Add(new Sprite("door_open"));
            s.doorUnlockingClip = Clip("unlock");
            s.canBeHitByWeapons = false;
            s.impactsAnotherObject = true;
            s.affectedObject = dragon;
        });
        Make("Block", 23, 56.5f).Box(false).Add<EnemyBlock>();

        GameObject ball = Make("FunBall", 27, 58.5f, null, "Untagged", "Default", 0.8f, 0.8f).Box(false);
        ball.Add<Rigidbody>();
        ball.Add<SpriteRenderer>();
        ball.Add<EECS494FunBallController>();
    }

    // ---------------------------------------------------------------- both scenes: camera, HUD and player
    static Prefabs Common(float px, float py, float cx, float cy) {
        // Common runs first in both scenes. The HUD names below are the paths Program.Status looks
        // up, and the returned Prefabs are needed by the room code.
        GameObject camera = Make("Main Camera", cx, cy, null, "MainCamera");
        // Make puts objects at z 0; the camera is moved to z -10 so it stands in front of that
        // plane.
        camera.transform.position = new Vector3(cx, cy, -10);
        camera.Add<Camera>();
        // The music clip is 60 s long and starts playing while the scene is built.
        camera.Add<AudioSource>(a => { a.clip = Clip("music", 60); a.Play(); });
        camera.Add<ScreenResolution>();
        Make("CameraFade", cx, cy).Add<Animator>();

        GameObject canvas = Make("Canvas", 0, 0);
        GameObject panel = Make("ScorePanel", 0, 0, canvas.transform);
        // Status reads this RectTransform's anchoredPosition.x as the HUD offset.
        panel.AddComponent<RectTransform>();
        panel.Add<LerpToDesiredUIPosition>();
        // Map and BossLocation start inactive, so Status reports map and compass off until
        // something activates them.
        Make("Map", 0, 0, panel.transform).SetActive(false);
        Make("BossLocation", 0, 0, panel.transform).SetActive(false);
        Make("MapLocation", 0, 0, panel.transform).AddComponent<RectTransform>();
        GameObject b = Make("B", 0, 0, panel.transform);
        // There is one hidden child per weapon; Status shows whichever is active first, in this
        // order.
        foreach (string weapon in new[] { "Bow", "Bomb", "Boomerang" }) Make(weapon, 0, 0, b.transform).SetActive(false);
        foreach (string counter in new[] { "Rupees", "Keys", "Bombs" }) {
            GameObject text = Make(counter, 0, 0, panel.transform);
            text.Add<Text>();
            text.Add<UIDisplayer>();
        }
        // The heart is an asset template with hp_in_heart set to 1, handed to HPDisplayer as
        // heart_prefab.
        GameObject heart = Engine.Asset("Heart");
        heart.Add<Animator>().SetFloat("hp_in_heart", 1);
        Make("Hearts", 0, 0, panel.transform).Add<HPDisplayer>(h => h.heart_prefab = heart);
        GameObject oldManText = Make("OldManText", 0, 0, canvas.transform);
        oldManText.Add<Text>();
        oldManText.SetActive(false);

        // Prefabs is built before the player because the Player and Inventory fields below take
        // its effect and weapon templates.
        Prefabs p = new Prefabs();
        GameObject player = Make("Player", px, py, null, "Player", "Player");
        // Z is frozen so physics keeps the player on the z 0 plane.
        player.Add<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
        player.Add<CapsuleCollider>();
        player.Add<Animator>();
        player.Add<SpriteRenderer>();
        player.Add<HasHealth>(h => { h.isPlayer = true; h.hitSound = Clip("hurt"); });
        player.Add<Player>(pl => { pl.death_effect = p.Effect("PlayerDeath"); pl.death_sound = Clip("die", 1); });
        player.Add<Inventory>(i => { i.weaponA = p.Sword; i.bow = p.Bow; i.bomb = p.Bomb; i.boomerang = p.Boomerang; });
        player.Add<Collector>(c => {
            c.rupee_collection_sound_clip = Clip("rupee");
            c.heart_collection_sound_clip = Clip("heart");
            c.key_collection_sound_clip = Clip("key");
            c.bomb_collection_sound_clip = Clip("bomb_pickup");
            c.item_collection_sound_clip = Clip("item");
        });
        player.Add<ArrowKeyMovement>();
        player.Add<GridMovement>();
        player.Add<InputToAnimator>();
        return p;
    }

    // ---------------------------------------------------------------- prefab assets
    sealed class Prefabs {
        /// <summary>
        /// These are templates made with Asset, so none of them is live in the scene. The public
        /// members are for the room builders; the private drops reach enemies only through Body.
        /// </summary>
        public Weapon Sword, Bow, Bomb, Boomerang;
        public GameObject Stalfos, Keese, Gel, Goriya, Key, Triforce;
        public WallMasterMovement WallMaster;
        GameObject rupee, heart, bombDrop, clock, death;

        public Prefabs() {
            // One SwordEffect template is shared by the sword and by its beam.
            GameObject effect = Asset("SwordEffect", "effect");
            effect.Add<IsEffect>();
            Sword = Asset("Sword", "sword").Add<Sword>(s => {
                // The slash is a plain Weapon, while the beam is itself a Sword carrying the
                // shared effect.
                s.prefab = Projectile("SwordSlash", "sword", 0.2f).Add<Weapon>().gameObject;
                s.prefab2 = Projectile("SwordBeam", "sword_projectile", 0.2f).Add<Sword>(b => b.effectPrefab = effect).gameObject;
                s.effectPrefab = effect;
                s.swordSound = Clip("sword");
                s.projectileSound = Clip("sword_beam");
            });
            Bow = Asset("Bow", "bow").Add<Bow>(w => { w.prefab = Projectile("Arrow", "arrow", 0.2f).Add<Bow>().gameObject; w.bowSound = Clip("arrow"); });
            Bomb = Asset("Bomb", "bomb").Add<Bomb>(w => {
                w.prefab = Asset("PlacedBomb", "Untagged").Add<Bomb>().gameObject;
                w.dust = Asset("Dust", "effect");
                w.bombSound = Clip("bomb_drop");
                w.explosion = Clip("explosion");
            });
            Boomerang = Asset("Boomerang", "boomerang").Add<Boomerang>(w => { w.prefab = BoomerangProjectile("boomerang", "Default"); });
            // The drops and the death effect must exist before any Enemy or Body call, because
            // Body copies these fields into each HasHealth. Built later, the enemies would get
            // null drops.
            rupee = Pickup(Asset("Rupee", "rupee"), "rupee");
            heart = Pickup(Asset("HeartDrop", "heart"), "heart");
            bombDrop = Pickup(Asset("BombDrop", "bomb"), "bomb");
            clock = Pickup(Asset("ClockDrop", "clock"), "clock");
            Key = Pickup(Asset("Key", "key"), "key");
            Triforce = Pickup(Asset("Triforce", "triforce"), "triforce");
            death = Effect("EnemyDeath");
            // Hit points: Stalfos 2, Keese 1, Gel 1, Goriya 3.
            Stalfos = Enemy<StalfosMovement>("Stalfos", 2);
            Keese = Enemy<KeeseMovement>("Keese", 1);
            Gel = Enemy<GelMovement>("Gel", 1);
            Goriya = Enemy<GoriyaMovement>("Goriya", 3);
            GameObject thrower = Asset("GoriyaBoomerang", "enemy_boomerang");
            thrower.Add<Animator>();
            // The Goriya's boomerang uses the enemy_boomerang tag on the Enemies layer, while the
            // player's uses the boomerang tag on Default.
            Goriya.GetComponent<GoriyaMovement>().boomerang_prefab = thrower.Add<Boomerang>(w => w.prefab = BoomerangProjectile("enemy_boomerang", "Enemies"));
            GameObject hand = Asset("WallMaster", "Untagged");
            hand.Add<SpriteRenderer>();
            hand.Add<Animator>();
            // The hand gets a solid box and a sprite but no Rigidbody or HasHealth.
            hand.Box(false);
            WallMaster = hand.Add<WallMasterMovement>();
        }

        public GameObject Effect(string name) => Asset(name, "effect").Add<SpriteRenderer>().gameObject;

        /// <summary>
        /// Projectiles are scaled uniformly by size and get a trigger box, a Rigidbody and a
        /// sprite.
        /// </summary>
        static GameObject Projectile(string name, string tag, float size) {
            GameObject g = Asset(name, tag, size).Box(true);
            g.Add<Rigidbody>();
            g.Add<SpriteRenderer>();
            return g;
        }

        GameObject BoomerangProjectile(string tag, string layer) {
            // The tag doubles as the object's name.
            GameObject g = Projectile(tag, tag, 0.2f);
            g.layer = LayerMask.NameToLayer(layer);
            g.Add<Boomerang>(w => { w.boomerangSound = Clip("boomerang", 0.18f); w.rupee_collection_sound_clip = Clip("rupee"); });
            return g;
        }

        /// <summary>
        /// Enemies are tagged enemy and put on the Enemies layer; T must be an EnemyMovement.
        /// </summary>
        GameObject Enemy<T>(string name, float hp) where T : EnemyMovement, new() {
            GameObject g = Asset(name, "enemy");
            g.layer = LayerMask.NameToLayer("Enemies");
            Body(g, hp);
            g.Add<T>();
            return g;
        }

        void Body(GameObject g, float hp) {
            g.Add<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
            g.Box(false);
            g.Add<SpriteRenderer>();
            g.Add<Animator>();
            g.Add<HasHealth>(h => {
                // An enemy starts at full health, since hp and max_hp take the same value.
                h.hp = h.max_hp = hp;
                h.rupee = rupee;
                h.heart = heart;
                h.bomb = bombDrop;
                h.clock = clock;
                h.death_effect = death;
                h.death_sound = Clip("enemy_die");
                h.hitSound = Clip("enemy_hit");
            });
        }

        /// <summary>
        /// Blade traps are made as scene objects, not assets, on the CustomAqua layer with 1 hp and
        /// speed 6.
        /// </summary>
        public GameObject BladeTrap(float x, float y) {
            GameObject g = Make("BladeTrap", x, y, null, "enemy", "CustomAqua");
            Body(g, 1);
            g.Add<BladeTrapMovement>(t => t.movement_speed = 6);
            return g;
        }

        public DragonFire Fireball(bool solid) {
            GameObject g = Projectile("Fireball", "enemy", 0.5f);
            g.layer = LayerMask.NameToLayer("Fireball");
            // The solid fireball gets a CapsuleCollider beside its trigger box, so it collides as
            // well as triggering.
            if (solid) g.Add<CapsuleCollider>();
            return g.Add<DragonFire>(f => f.fireColors = Sprites("fire", 4));
        }

        /// <summary>
        /// A puzzle dragon goes on CustomAqua, is invincible, is frozen on every axis, fires one
        /// fireball and has its mouth half a unit below it. Otherwise the mouth is half a unit to
        /// the left: the dungeon dragon at (59, 61.5) fires from (58.5, 61.5).
        /// </summary>
        public GameObject Dragon(float x, float y, DragonFire fire, bool puzzle) {
            GameObject g = Make("Dragon", x, y, null, "enemy", puzzle ? "CustomAqua" : "Enemies");
            Body(g, 3);
            g.GetComponent<HasHealth>().isInvincible = puzzle;
            if (puzzle) g.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
            g.Add<DragonMovement>(m => {
                m.dragonFire = fire;
                m.fireballSpawnPosition = Make("Mouth", puzzle ? x : x - 0.5f, puzzle ? y - 0.5f : y, g.transform);
                m.defaultSprites = Sprites("dragon", 4);
                m.attackSprites = Sprites("dragon_attack", 2);
                m.puzzleDragon = m.isInvincibleLooking = puzzle;
                if (puzzle) m.amountOfFireBalls = 1;
            });
            return g;
        }
    }

    // ---------------------------------------------------------------- building blocks
    static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged", string layer = "Default", float w = 1, float h = 1) {
        // The parent is set before the position, so x and y are world coordinates whatever the
        // parent. w and h become the local scale, which is how walls and zones get their size.
        GameObject g = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        g.transform.parent = parent;
        g.transform.position = new Vector3(x, y, 0);
        g.transform.localScale = new Vector3(w, h, 1);
        return g;
    }

    static GameObject Asset(string name, string tag, float size = 1) {
        // Engine.Asset marks the object as an asset, which keeps it out of the live scene.
        GameObject g = Engine.Asset(name);
        g.tag = tag;
        g.transform.localScale = new Vector3(size, size, 1);
        return g;
    }

    /// <summary>
    /// The set callback runs on the attached component after AddComponent returns, and the
    /// component is returned for chaining.
    /// </summary>
    static T Add<T>(this GameObject g, Action<T> set = null) where T : Component, new() {
        T c = g.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    static GameObject Box(this GameObject g, bool trigger) {
        g.AddComponent<BoxCollider>().isTrigger = trigger;
        return g;
    }

    static AudioClip Clip(string name, float length = 0.5f) => new AudioClip(name, length);
    /// <summary>
    /// Names are numbered from 0: Sprites("fire", 4) gives fire0 to fire3.
    /// </summary>
    static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite(name + i)).ToArray();

    // A pickup: a trigger with the part that the Collector and the weapons look for.
    static GameObject Pickup(GameObject g, string tag) {
        // The tag chooses any extra part: bomb, bow_pickup, boomerang and clock get Bomb, Bow,
        // Boomerang and Clock. Other tags get only the trigger and the sprite.
        g.tag = tag;
        g.Box(true).Add<SpriteRenderer>();
        if (tag == "bomb") g.Add<Bomb>();
        if (tag == "bow_pickup") g.Add<Bow>();
        if (tag == "boomerang") g.Add<Boomerang>();
        if (tag == "clock") g.Add<Clock>();
        return g;
    }

    static GameObject Wall(float x, float y, float w, float h, string layer = "Default", bool fire = false) {
        GameObject g = Make("Wall", x, y, null, "wall", layer, w, h).Box(false);
        g.Add<SpriteRenderer>();
        if (fire) g.Add<FireWall>();
        return g;
    }

    static GameObject Door(string name, float x, float y, bool shut) {
        // A shut door's collider is enabled, and Status reports doors by that flag; the sprite is
        // picked to match.
        GameObject g = Make(name, x, y, null, "wall").Box(false);
        g.GetComponent<BoxCollider>().enabled = shut;
        g.Add<SpriteRenderer>(r => r.sprite = new Sprite(shut ? "door_shut" : "door_open"));
        return g;
    }

    // The walls of a room, with a one-tile gap in the middle of each side named in gaps (N, E, S, W).
    static void Room(float cx, float cy, string gaps, string layer = "Default", bool fire = false) {
        // For A at (23.5, 61), the walls at y 63.5 and 55.5 span x 16.5..30.5, and a gap splits
        // one into 6.5-wide halves at 19.75 and 27.25, leaving 23..24 open. Side walls at x 17 and
        // 30 span y 56..63, or split into 56..59 and 60..63, leaving 59..60 open.
        foreach (float y in new[] { cy - 5.5f, cy + 2.5f }) {
            if (gaps.Contains(y < cy ? 'S' : 'N')) {
                Wall(cx - 3.75f, y, 6.5f, 1, layer, fire);
                Wall(cx + 3.75f, y, 6.5f, 1, layer, fire);
            } else Wall(cx, y, 14, 1, layer, fire);
        }
        foreach (float x in new[] { cx - 6.5f, cx + 6.5f }) {
            if (gaps.Contains(x < cx ? 'W' : 'E')) {
                Wall(x, cy - 3.5f, 1, 3, layer, fire);
                Wall(x, cy + 0.5f, 1, 3, layer, fire);
            } else Wall(x, cy - 1.5f, 1, 7, layer, fire);
        }
    }

    // The corridor from a room to its neighbour east or north: the scroll trigger and a guide at each end.
    static void Passage(float cx, float cy, Player.Direction way) {
        // Going east from A, the trigger sits at (31.5, 59.5) in line with the side gaps. Its
        // guide walls are at y 58.5 and 60.5, with RoomGuides at x 30 facing East and x 33 facing
        // West. North uses (cx, cy + 4), walls beside it in x, and guides at cy + 2.5 and cy + 5.5
        // facing North and South.
        bool east = way == Player.Direction.East;
        Vector3 mid = east ? new Vector3(cx + 8, cy - 1.5f) : new Vector3(cx, cy + 4), along = east ? Vector3.right : Vector3.up;
        Vector3 side = east ? Vector3.up : Vector3.right;
        foreach (int s in new[] { -1, 1 }) Wall(mid.x + side.x * s, mid.y + side.y * s, east ? 2 : 1, east ? 1 : 2);
        RoomTransition transition = Make("RoomTransition", mid.x, mid.y).Box(true).Add<RoomTransition>(t => { t.direction = way; });
        Vector3 near = mid - along * 1.5f, far = mid + along * 1.5f;
        Make("RoomGuide", near.x, near.y).Box(true).Add<RoomGuide>(g => { g.roomTransition = transition; g.direction = way; });
        Player.Direction back = east ? Player.Direction.West : Player.Direction.South;
        Make("RoomGuide", far.x, far.y).Box(true).Add<RoomGuide>(g => { g.roomTransition = transition; g.direction = back; });
    }

    // A room that spawns enemies: its corner stands where CoroutineUtilities.PlayerIsInRoom expects it,
    // and its floor tiles are its children.
    static SpawnRoom SpawnRoomAt(float cx, float cy, params GameObject[] enemies) {
        // The corner is at (cx - 7.5, cy - 5.5), e.g. (32, 55.5) for B. The 12 by 7 floor tiles
        // have centres from cx - 5.5 to cx + 5.5 and from cy - 4.5 to cy + 1.5, i.e. 34..45 and
        // 56.5..62.5 for B.
        GameObject room = Make("SpawnRoom", cx - 7.5f, cy - 5.5f);
        SpawnRoom s = room.Add<SpawnRoom>(r => {
            r.enemies.AddRange(enemies);
            r.itemSpawnClip = Clip("item_appears");
            r.doorOpeningClip = Clip("door");
        });
        for (int x = -5; x <= 6; x++) {
            for (int y = -4; y <= 2; y++) Floor(s, cx - 0.5f + x, cy - 0.5f + y);
        }
        return s;
    }

    static GameObject Floor(SpawnRoom room, float x, float y) {
        // The match is by exact position with z 0, so the coordinates must fall on a tile centre
        // to reuse that tile. Otherwise a new tile without a sprite is added under the room.
        GameObject existing = room.transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.transform.position == new Vector3(x, y));
        if (existing != null) return existing.Add<SpriteRenderer>().gameObject;
        return Make("Floor", x, y, room.transform, "floor");
    }
}
