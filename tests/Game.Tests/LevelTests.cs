/*
 * Tests that run the game's level generator and several of its test scenes inside the stub engine.
 * Each test builds its scene objects by hand and registers prefabs as resources. It then writes
 * the private fields a scene file would set through EngineLoop.SetField, advances frames with
 * EngineLoop.Step or Run, and checks the objects the game made and that EngineLoop.Errors stayed
 * empty. Level and pattern data are XML text assets under Resources/Levels, read into LevelNode
 * and PatternNode. The Entrance flags are static, so Dispose sets them back before the base
 * fixture resets the engine and deletes the save folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameNode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Re-listing System.IDisposable maps the interface to this class's new Dispose, so a call
    /// through IDisposable runs the flag reset before the base cleanup.
    /// </summary>
    public class LevelTests : EngineFixture, System.IDisposable
    {
        /// <summary>
        /// The five story levels; the endless level's data is loaded on its own as Level_Endless.
        /// </summary>
        static readonly string[] Levels = { "Level_1", "Level_2", "Level_3", "Level_4", "Level_5" };

        /// <summary>
        /// Levels and patterns share the Levels folder, so a pattern is found by the same name the
        /// level lists.
        /// </summary>
        static LevelNode LoadLevel(string name) { return XML.Deserialize<LevelNode>(Resources.Load<TextAsset>("Levels/" + name).text); }
        static PatternNode LoadPattern(string name) { return XML.Deserialize<PatternNode>(Resources.Load<TextAsset>("Levels/" + name).text); }

        // What Unity's editor keeps in a Resources folder: prefabs built from the game's components.
        static GameObject Prefab(string path, params System.Type[] components)
        {
            // Registered under its path, so later loads by that name find this object.
            var go = new GameObject(path, components);
            EngineLoop.RegisterResource(path, go);
            return go;
        }

        static EnemyController Enemy(Transform holder, string name, EnemyController.enemyType type)
        {
            // Created inactive under the holder as a template, and returned so the caller can add
            // it to the holder's list; Type decides static or boss.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.parent = holder;
            var enemy = go.AddComponent<EnemyController>();
            enemy.Type = type;
            return enemy;
        }

        /// <summary>
        /// Set only by TripScene, so MoveCamera must not run before a TripScene call.
        /// </summary>
        Camera camera;

        // The game's class Game has the name of this namespace, so it is reached through its assembly.
        static void LoadScene(string scene)
        {
            // Enum.Parse throws on a name that Game.Scene does not define, so a misspelt scene
            // fails here rather than loading nothing.
            var game = typeof(LevelGenerator).Assembly.GetType("Game");
            game.GetMethod("LoadLevel").Invoke(null, new[] { System.Enum.Parse(game.GetNestedType("Scene"), scene) });
            // One frame lets the requested load take effect before the test adds its own objects.
            EngineLoop.Step();
        }

        public new void Dispose()
        {
            // useEnemies is restored too, because the custom trip options test switches it off.
            Entrance.useCar = Entrance.useGUI = Entrance.usePool = Entrance.useRocketsPool = Entrance.useEnemies = true;
            base.Dispose();
        }

        // The Trip scene as the custom trip options start it (no car, HUD or pools): race logic,
        // camera, enemy templates, and the level generator holding every level's data, as the
        // scene file sets its fields. The generator builds the level when it starts.
        LevelGenerator TripScene(string scene, float cameraSize = 20f)
        {
            // Cleared before the scene loads; useEnemies and useGround keep their current values.
            Entrance.useCar = Entrance.useGUI = Entrance.usePool = Entrance.useRocketsPool = false;
            LoadScene(scene);
            new GameObject("RaceLogic", typeof(RaceLogic));
            var cameraObject = new GameObject("Main Camera", typeof(Camera), typeof(CarFollow));
            cameraObject.tag = "MainCamera";
            camera = cameraObject.GetComponent<Camera>();
            // With orthographic size 20 and aspect 1.5, the view is 40 high and 60 wide, so a
            // camera at x 0 sees from -30 to 30.
            camera.orthographicSize = cameraSize;
            camera.aspect = 1.5f;
            camera.transform.position = new Vector3(0, 0, -10);

            Prefab("SkillsManager", typeof(SkillsManager));
            var hill = Prefab("Ground", typeof(EasyHill2DNode), typeof(MeshFilter), typeof(MeshRenderer), typeof(EdgeCollider2D));
            var strip = new GameObject("GroundDecor", typeof(EasyHill2DNode), typeof(MeshFilter), typeof(MeshRenderer));
            // The decor strip draws a second hill without its own collider and follows the parent
            // piece's shape.
            strip.GetComponent<EasyHill2DNode>().groundCollider = false;
            strip.transform.parent = hill.transform;
            Prefab("Object_Decor", typeof(MeshRenderer), typeof(tk2dSprite));
            Prefab("Object_Collectible", typeof(MeshRenderer), typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(PolygonCollider2D), typeof(CollectibleItem));
            Prefab("Object_Dynamic", typeof(Rigidbody2D), typeof(ObjectActor), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(EdgeCollider2D), typeof(PolygonCollider2D));
            Prefab("Object_Trigger", typeof(SpriteRenderer), typeof(GameTrigger), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(EdgeCollider2D), typeof(PolygonCollider2D));
            var sprites = Prefab("Decor_Location", typeof(tk2dSpriteCollectionData)).GetComponent<tk2dSpriteCollectionData>();
            sprites.assetName = "Decor_Location";
            // Ids are array indices, so a decor with sprite id 0 is shown as "decor_0".
            sprites.spriteDefinitions = Enumerable.Range(0, 5).Select(i => new tk2dSpriteDefinition { name = "decor_" + i }).ToArray();

            var holder = new GameObject("EnemyHolder", typeof(EnemyHolder)).GetComponent<EnemyHolder>();
            // Three static enemy templates and four bosses, seven in all.
            foreach (var name in new[] { "Dcr_Enemy_01", "Dcr_Enemy_02", "Obs_Alien_05" })
                holder.allEnemies.Add(Enemy(holder.transform, name, EnemyController.enemyType.staticEnemy));
            foreach (var name in new[] { "Dcr_Sentinel_01", "Dcr_Sentinel_02", "Dcr_Sentinel_03", "Final_boss" })
                holder.allEnemies.Add(Enemy(holder.transform, name, EnemyController.enemyType.bossEnemy));

            var levels = Levels.Select(LoadLevel).ToArray();
            var endless = LoadLevel("Level_Endless");
            // Distinct loads a pattern once even when several levels name it.
            var names = levels.SelectMany(l => l.patternNames).Concat(endless.patternNames).Distinct();

            var generator = new GameObject("LevelGenerator", typeof(LevelGenerator)).GetComponent<LevelGenerator>();
            // All set before the first Step, since the generator reads them when it starts.
            EngineLoop.SetField(generator, "followCamera", camera);
            EngineLoop.SetField(generator, "enemyHolder", holder);
            EngineLoop.SetField(generator, "levelNodes", levels);
            EngineLoop.SetField(generator, "endlessLevelNode", endless);
            EngineLoop.SetField(generator, "allPatterns", names.Select(LoadPattern).ToList());
            return generator;
        }

        /// <summary>
        /// Three frames by default give the generators time to react to the new camera position.
        /// </summary>
        void MoveCamera(float x, int frames = 3)
        {
            camera.transform.position = new Vector3(x, 0, -10);
            for (int i = 0; i < frames; i++)
                EngineLoop.Step();
        }

        /// <summary>
        /// Finds the generator component of that kind that the level build created.
        /// </summary>
        static T Generator<T>() where T : Component { return Object.FindObjectOfType<T>(); }

        [Fact]
        public void TripLevelIsBuiltFromItsDataAndGrowsAsTheCameraMovesOn()
        {
            // The tutorial counts as shown, so its patterns are left out of the distance and of
            // later patterns.
            Progress.tutorial.isRaceShown = true;
            Progress.game.activeLevel = "Level1";
            var generator = TripScene("Trip");
            MoveCamera(0);

            // Level 1 starts 80 units left of the car; what is left of it after the first pattern
            // leaves out the tutorial patterns.
            Assert.Equal(-80f + 3 * 300f, generator.GetLevelDistance());

            var grounds = Generator<GroundGenerator>().activeNodes.Select(g => g.node).OrderBy(n => n.transform.position.x).ToList();
            // Each piece is 100 long and rises 20 (p3 is (100, 20)), so the pieces sit at -80,
            // -80+100=20 and 20+100=120.
            Assert.Equal(new[] { -80f, 20f, 120f }, grounds.Select(n => n.transform.position.x));
            Assert.Equal(new Vector2(100, 20), grounds[1].p3);
            // The collider's last point matches p3, so the collision edge reaches the piece's end.
            Assert.Equal(new Vector2(100, 20), grounds[1].GetComponent<EdgeCollider2D>().points.Last());
            // The decor strip child gets the same end point as its parent piece.
            Assert.Equal(new Vector2(100, 20), grounds[1].transform.GetChild(0).GetComponent<EasyHill2DNode>().p3);

            var decor = Assert.Single(Generator<DecorGenerator>().activeNodes);
            Assert.Equal(new Vector3(-60, 4, 0), decor.gameObject.transform.position);
            Assert.Equal("decor_0", decor.sprite.spriteName);

            var coins = Generator<CollectibleGenerator>().activeNodes;
            // Coins are laid 5 units apart; all are coins with a circle of radius 1.5.
            Assert.Equal(new[] { -40f, -35f, -30f }, coins.Select(c => c.gameObject.transform.position.x));
            Assert.All(coins, c => Assert.Equal(CollectibleItem.Type.Coins, c.item.objectType));
            Assert.All(coins, c => Assert.Equal(1.5f, c.circle.radius));

            var trigger = Assert.Single(Generator<TriggerGenerator>().activeNodes);
            Assert.Equal("OnRevive", trigger.script.methodName);
            Assert.Equal(new Vector2(4, 40), trigger.box.size);
            // The box must be both enabled and a trigger to call OnRevive.
            Assert.True(trigger.box.enabled && trigger.box.isTrigger);

            // Moving on builds the next pattern; the tutorial ones are skipped once shown.
            MoveCamera(150);
            Assert.Equal(new[] { "Pattern_Pat_main_01", "Pattern_Pat_main_02" }, generator.levelPatterns.Select(p => p.name));
            // The first pattern's last piece starts at 120 and is 100 long, so the next pattern
            // begins at 220.
            Assert.Equal(220f, generator.levelPatterns[1].minX);
            Assert.Contains(Generator<GroundGenerator>().activeNodes, g => g.node.transform.position.x == 220f);
            var enemy = Assert.Single(Generator<EnemyGenerator>().activeNodes);
            Assert.Equal("Dcr_Enemy_01", enemy.gameObject.name);
            // The one enemy so far is the static template placed at (100, 30).
            Assert.Equal(new Vector3(100, 30, 0), enemy.gameObject.transform.position);

            MoveCamera(400);
            // At 400 the view is 370 to 430, and pieces left of 200 have been removed.
            Assert.DoesNotContain(Generator<GroundGenerator>().activeNodes, g => g.node.transform.position.x < 200f);
            Assert.Contains(Generator<ObjectGenerator>().activeNodes, o => o.gameObject.transform.position.x == 340f);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void EndlessRunDrawsItsPatternsAndPlacesEnemiesFromTheEndlessSettings()
        {
            // Size 100 at aspect 1.5 gives a half-width of 150.
            var generator = TripScene("TripEndless", 100f);
            // The view runs from 15070-150=14920 to 15070+150=15220, so the first pattern starts
            // at its left edge.
            MoveCamera(15070);

            Assert.Equal(14920f, generator.levelPatterns[0].minX);
            var endless = LoadLevel("Level_Endless").patternNames;
            // Every pattern drawn comes from the endless level's own list.
            Assert.All(generator.levelPatterns, p => Assert.Contains(p.name, endless));

            // The first 300 units get one enemy every 120 units, of the kinds allowed that early.
            var first = Generator<EnemyGenerator>().activeNodes.Where(e => e.gameObject.transform.position.x < 15220f).ToList();
            // 14920 to 15220 is 300 units, and one enemy per 120 units gives three.
            Assert.Equal(3, first.Count);
            Assert.All(first, e => Assert.Contains(e.gameObject.name, new[] { "Dcr_Enemy_01", "Dcr_Enemy_02" }));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void ExportedPatternIsReadBackByTheLevelLoader()
        {
            // Files go under the stub's dataPath; the finally block deletes the folder, even after
            // a failed assert.
            string folder = Application.dataPath + "/_unityPatterns/";
            Directory.CreateDirectory(folder);
            try
            {
                var root = new GameObject("Pattern_Pat_export");
                // Children below are placed in world space, so the root's x of 100 does not shift
                // them.
                root.transform.position = new Vector3(100, 0, 0);
                GameObject Child(string name, ObjectType.Type type, float x, float y, params System.Type[] components)
                {
                    var go = new GameObject(name, components);
                    go.transform.parent = root.transform;
                    go.transform.position = new Vector3(x, y, 0);
                    if (type != ObjectType.Type.Default)
                        go.AddComponent<ObjectType>().objectType = type;
                    return go;
                }

                // The first hill, at (102, -3), is the origin every exported position is measured
                // from.
                var hill = Child("hill", ObjectType.Type.Default, 102, -3, typeof(EasyHill2DNode)).GetComponent<EasyHill2DNode>();
                hill.p1 = new Vector2(30, 0); hill.p2 = new Vector2(60, 10); hill.p3 = new Vector2(100, 10);
                // Placed at the first hill's end: 102+100=202 and -3+10=7, read back as (100, 10).
                Child("hill2", ObjectType.Type.Default, 202, 7, typeof(EasyHill2DNode));
                var sprites = new GameObject("Decor_Location", typeof(tk2dSpriteCollectionData)).GetComponent<tk2dSpriteCollectionData>();
                sprites.assetName = "Decor_Location";
                // At (105, 1), read back as (105-102, 1-(-3)) = (3, 4).
                var tree = Child("tree", ObjectType.Type.Sprite, 105, 1, typeof(MeshRenderer), typeof(tk2dSprite)).GetComponent<tk2dSprite>();
                tree.Collection = sprites; tree.spriteId = 3;
                var coin = Child("coin", ObjectType.Type.Collectible, 110, 4, typeof(CircleCollider2D), typeof(CollectibleItem));
                coin.GetComponent<CollectibleItem>().objectType = CollectibleItem.Type.Coins;
                coin.GetComponent<CollectibleItem>().amount = 5;
                // At (150, 20), read back as (48, 23).
                Child("Dcr_Enemy_01", ObjectType.Type.Enemy, 150, 20);
                var trigger = Child("trigger", ObjectType.Type.Trigger, 120, 0, typeof(BoxCollider2D), typeof(GameTrigger));
                trigger.GetComponent<GameTrigger>().methodName = "OnRevive";
                Child("Dcr_Bonus_Candy", ObjectType.Type.OtherPrefab, 160, 5);
                var pattern = root.AddComponent<UnityPattern>();

                UnityPatternManager.Refresh();
                // SavePattern returns the saved file's name; levelNode[0] is the level that
                // SaveLevel(1) writes.
                string name = UnityPatternManager.instance.SavePattern(pattern);
                UnityPatternManager.instance.levelNode[0].patternNames.Add(name);
                UnityPatternManager.instance.SaveLevel(1);

                // The loader finds the pattern file and the level that names it.
                UnityPatternManager.Refresh();
                Assert.Contains("Pattern_Pat_export", UnityPatternManager.instance.allXmls);
                Assert.Equal(new List<string> { "Pattern_Pat_export" }, UnityPatternManager.instance.levelNode[0].patternNames);

                // Positions are kept relative to the first ground piece.
                var read = XML.Deserialize<PatternNode>(File.ReadAllText(folder + name + ".xml"));
                Assert.Equal(new[] { Vector2.zero, new Vector2(100, 10) }, read.grounds.Select(g => g.position));
                Assert.Equal(new Vector2(100, 10), read.grounds[0].P3);
                Assert.Equal(new Vector2(3, 4), read.decors.Single().position);
                Assert.Equal(3, read.decors.Single().sprite.id);
                Assert.Equal("Decor_Location", read.decors.Single().sprite.collection);
                Assert.Equal(5, read.collectibles.Single().amount);
                Assert.Equal("CircleCollider2D", read.collectibles.Single().collider.colliderType);
                Assert.Equal(new Vector2(48, 23), read.enemies.Single().position);
                Assert.Equal("OnRevive", read.triggers.Single().method);
                Assert.Equal("Dcr_Bonus_Candy", read.otherPrefabs.Single().name);

                // A level file that cannot be read is kept, not saved over with an empty level.
                File.WriteAllText(folder + "Level_2.xml", "<LevelNode>");
                UnityPatternManager.Refresh();
                Assert.Throws<InvalidDataException>(() => UnityPatternManager.instance.SaveLevel(2));
                Assert.Equal("<LevelNode>", File.ReadAllText(folder + "Level_2.xml"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ShippedLevelDataHoldsEveryPatternItNames()
        {
            // The endless level's patterns are checked as well as the story levels'.
            foreach (var level in Levels.Append("Level_Endless"))
                foreach (var name in LoadLevel(level).patternNames)
                {
                    var pattern = LoadPattern(name);
                    // A pattern's stored name must match the name the level uses to find it.
                    Assert.Equal(name, pattern.name);
                    Assert.NotEmpty(pattern.grounds);
                    // Patterns join end to end, so each one ends at the height it started.
                    var last = pattern.grounds.Last();
                    // For example, a first piece at y 0 and a last piece at y 10 whose P3.y is -10
                    // passes.
                    Assert.Equal(pattern.grounds[0].position.y, last.position.y + last.P3.y);
                }
            // The endless AI settings must be present and not empty.
            var ais = XML.Deserialize<EndlessAIs>(Resources.Load<TextAsset>("EndlessAIs").text);
            Assert.NotEmpty(ais.settings);
        }

        [Fact]
        public void CustomTripOptionsCarryTheChosenSettingsIntoTheTrip()
        {
            var list = new GameObject("List");
            var origin = new GameObject("Toggle", typeof(Toggle));
            new GameObject("Label", typeof(Text)).transform.parent = origin.transform;
            origin.transform.parent = list.transform;
            // The template toggle is inactive; the options scene builds its toggles from it.
            origin.SetActive(false);
            var scene = new GameObject("Options").AddComponent<CustomTripOptionsScene>();
            EngineLoop.SetField(scene, "toggleOrigin", origin);
            EngineLoop.Step();

            var toggles = list.GetComponentsInChildren<Toggle>();
            // The scene makes fourteen toggles.
            Assert.Equal(14, toggles.Length);
            // Turning it on first makes the final off a change, so the toggle's change handling
            // runs whatever the starting state.
            toggles.Single(t => t.GetComponentInChildren<Text>().text == "useEnemies").isOn = true;
            toggles.Single(t => t.GetComponentInChildren<Text>().text == "useEnemies").isOn = false;
            // Starting the trip records the options in Entrance and asks for the Trip scene, which
            // the next frame loads.
            scene._onTrip();
            EngineLoop.Step();

            Assert.False(Entrance.useEnemies);
            Assert.True(Entrance.useGround);
            Assert.Contains("Trip", EngineLoop.LoadedScenes);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void EnemyStressSceneAddsEnemiesAtTheCages()
        {
            new GameObject("RaceLogic", typeof(RaceLogic));
            var holder = new GameObject("EnemyHolder", typeof(EnemyHolder)).GetComponent<EnemyHolder>();
            holder.allEnemies.Add(Enemy(holder.transform, "Dcr_Enemy_01", EnemyController.enemyType.staticEnemy));
            for (int i = 0; i < 10; i++)
                new GameObject("Cage").tag = "Object";
            var target = new GameObject("Target");
            target.tag = "Player";
            var scene = new GameObject("Scene").AddComponent<EnemySceneController>();
            EngineLoop.SetField(scene, "holder", holder);
            EngineLoop.SetField(scene, "currentDelay", new GameObject("Current", typeof(Text)).GetComponent<Text>());
            EngineLoop.SetField(scene, "biggestDelay", new GameObject("Biggest", typeof(Text)).GetComponent<Text>());
            EngineLoop.Step();
            // The scene deactivates the object tagged Player in its first frame.
            Assert.False(target.activeSelf);

            scene.AddEnemyes();
            scene.AddEnemyes();
            // Two calls and half a second of frames leave ten enemies, as many as there are cages.
            EngineLoop.Run(0.5f);
            Assert.Equal(10, Object.FindObjectsOfType<EnemyController>().Length);
            scene.ClearEnemyes();
            // One frame lets the removal take effect before counting.
            EngineLoop.Step();
            Assert.Empty(Object.FindObjectsOfType<EnemyController>());
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void RocketPoolTestSpawnsRocketsOfThePoolsKinds()
        {
            var pool = new GameObject("Pool", typeof(RocketsPool)).GetComponent<RocketsPool>();
            // The storage holds three inactive rockets with a fly time of 5 seconds each.
            var storage = new GameObject("Storage_game_rocket1");
            storage.transform.parent = pool.transform;
            for (int i = 0; i < 3; i++)
            {
                var rocket = new GameObject("game_rocket1");
                rocket.SetActive(false);
                EngineLoop.SetField(rocket.AddComponent<RocketScript>(), "flyTime", 5f);
                rocket.transform.parent = storage.transform;
            }
            var button = new GameObject("Spawn", typeof(Button)).GetComponent<Button>();
            var test = new GameObject("Test");
            // Kept inactive while its fields are set, so its startup sees them once it is
            // activated.
            test.SetActive(false);
            var script = test.AddComponent<TestRocketPool>();
            EngineLoop.SetField(script, "pool", pool);
            EngineLoop.SetField(script, "target", new GameObject("Target").transform);
            EngineLoop.SetField(script, "btnSpawn", button);
            EngineLoop.SetField(script, "fps", new GameObject("Fps", typeof(Text)).GetComponent<Text>());
            EngineLoop.SetField(script, "avFps", new GameObject("AvFps", typeof(Text)).GetComponent<Text>());
            test.SetActive(true);

            button.onClick.Invoke();
            button.onClick.Invoke();
            EngineLoop.Step();
            // Two clicks leave two of the three pooled rockets counted under the storage.
            Assert.Equal(2, storage.GetComponentsInChildren<RocketScript>().Length);
            // The frame time is shown in milliseconds.
            Assert.EndsWith(" ms", script.fps.text);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void ScrapsTestSpawnsScrapsFromTheScrapSettings()
        {
            var scrap = Prefab("Scrap_Dynamic", typeof(MeshRenderer), typeof(tk2dSprite), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CircleCollider2D), typeof(EdgeCollider2D), typeof(PolygonCollider2D));
            var sprites = new GameObject("Scraps", typeof(tk2dSpriteCollectionData)).GetComponent<tk2dSpriteCollectionData>();
            sprites.spriteDefinitions = new[] { "scrap_wood_01", "scrap_metal_01", "scrap_metal_02" }.Select(n => new tk2dSpriteDefinition { name = n }).ToArray();
            var sprite = new GameObject("Sprite", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
            sprite.Collection = sprites;
            // Keys match the script's field names, so each button is set by its key.
            var buttons = new[] { "btn1", "btn5", "btn10", "btn20" }.ToDictionary(n => n, n => new GameObject(n, typeof(Button)).GetComponent<Button>());
            var test = new GameObject("Test");
            test.SetActive(false);
            var script = test.AddComponent<TestScraps>();
            // The script takes its sprite collection from this sprite, which holds the three scrap
            // names.
            EngineLoop.SetField(script, "sprite", sprite);
            foreach (var b in buttons)
                EngineLoop.SetField(script, b.Key, b.Value);
            EngineLoop.SetField(script, "fps", new GameObject("Fps", typeof(Text)).GetComponent<Text>());
            EngineLoop.SetField(script, "avFps", new GameObject("AvFps", typeof(Text)).GetComponent<Text>());
            test.SetActive(true);

            buttons["btn20"].onClick.Invoke();
            EngineLoop.Step();
            // Only objects whose name starts with the registered prefab's name are counted.
            var shown = Object.FindObjectsOfType<tk2dSprite>().Where(s => s.gameObject.name.StartsWith("Scrap_Dynamic")).ToList();
            Assert.Equal(21, shown.Count);
            Assert.All(shown, s => Assert.Contains(s.spriteName, new[] { "scrap_wood_01", "scrap_metal_01", "scrap_metal_02" }));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void WeatherTestSwitchesTheChosenEffect()
        {
            var cam = new GameObject("Camera", typeof(Camera));
            var test = cam.AddComponent<TestWeather>();
            // The first frame starts the test, which creates the weather system before the effect
            // is chosen.
            EngineLoop.Step();
            test.effect = WeatherType.Snow;
            test.moveWithCamera = true;
            test.moveCameraSpeed = new Vector2(10, 0);
            EngineLoop.Run(1f);
            Assert.True(WeatherSystem.instance.Move);
            // 10 units per second for one second moves the camera about 10; the range allows for
            // frame timing.
            Assert.InRange(cam.transform.position.x, 9f, 11f);
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
