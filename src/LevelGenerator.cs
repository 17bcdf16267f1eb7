/*
 * Streams a side-scrolling level into the scene one pattern at a time. Named patterns are looked
 * up in allPatterns, cloned, shifted to the running end point lastPosition, and handed to per-kind
 * generators that Init creates. Start calls Init and then BuildLevel, which places the first
 * pattern and enables Update; Update appends the next pattern whenever placed content ends less
 * than 100 units past the camera's right edge. Each placed pattern's x range goes into
 * levelPatterns, so reported distance can leave out looped, tutorial and long patterns and add
 * back skipped Pattern_Pat_sentiel_05 patterns. Endless mode cycles a shuffled list and builds
 * enemies from XML settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameNode;

public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Both events are raised only by SetLoopPattern. The empty default delegates let them be
    /// invoked with no subscribers and no null check.
    /// </summary>
    public static Action OnDistancePaused = delegate {  };
    public static Action OnDistanceResumed = delegate { };

    public Camera followCamera;
    public EnemyHolder enemyHolder;

    private GroundGenerator ground;
    private DecorGenerator decor;
    private CollectibleGenerator collectible;
    private ObjectGenerator simpleObjects;
    private EnemyGenerator enemies;
    private TriggerGenerator triggers;
    private OtherPrefabsGenerator prefabGenerator;

    /// <summary>
    /// Running end point of placed content in world space. GetNewPattern offsets each new pattern
    /// by it, then moves it to the end of that pattern's last ground curve.
    /// </summary>
    private Vector2 lastPosition = Vector2.zero;

	public List<PatternNode> allPatterns;

    public LevelNode endlessLevelNode;
    public List<GeneratedLevelPatterns> levelPatterns = new List<GeneratedLevelPatterns>();
    private bool bonusPatternUsed = true;
	/// <summary>
	/// While true, getNextPatternName keeps returning currentPattern, the pattern's own enemies are
	/// not spawned, and each placed copy is marked skipped for distance counting.
	/// </summary>
	public bool patternIsLooped = false;

    /// <summary>
    /// World offset of the first pattern. BuildLevel shifts it right by the summed lengths of
    /// earlier levels (Trip) or by 15000 (endless), and GetLevelDistance starts its sum from its x.
    /// </summary>
    public Vector2 startDX = new Vector2(-80, 0);
    public string currentPattern = "Pattern_Pat_main_01";

	/// <summary>
	/// One pattern queue per level, indexed by currentLevel - 1; names are taken from the front as
	/// they are placed.
	/// </summary>
	public LevelNode[] levelNodes = new LevelNode[] { new LevelNode(), new LevelNode(), new LevelNode(), new LevelNode(), new LevelNode() };

    private Transform transformCamera;

    private Game.Scene levelType = Game.Scene.Trip;

    private List<string> bossesNames = new List<string>();
	private EndlessAIs endlessAis;
    /// <summary>
    /// Summed length of the Pattern_Pat_sentiel_05 patterns that getNextPatternName replaced, added
    /// back by CountDistanceWithoutBonusAndLoop.
    /// </summary>
    private float skippedBossesDistance;
    public int currentLevel = 0;
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so the static helpers do nothing while no
    /// generator is enabled.
    /// </summary>
    private static LevelGenerator instance = null;
    private int bossesSkipped = 0;

    private void OnEnable()
    {
        instance = this;
    }

    private void OnDisable()
    {
        instance = null;
    }

    private void Start()
    {
        // Disabling first keeps Update from running before BuildLevel has set transformCamera and
        // lastPosition. BuildLevel re-enables the component, which also sets instance again
        // through OnEnable.
        enabled = false;
        // The Trip scene starts here: the level is built from the chosen options, then the race on it.
        Init(Entrance.useGround, Entrance.useDecor, Entrance.useCollectible, Entrance.useObjects, Entrance.useTriggers, Entrance.useEnemies, Entrance.usePrefabs);
        if (Entrance.usePool) { Pool.Init(); NewPool.instance.Init(); }
        if (Entrance.useRocketsPool) RocketsPool.instance.Init();
        if (Entrance.useShadows) ShadowPool.Init();
        if (Entrance.useScraps) PoolScrapsDynamic.Init(100);
        // The location is the number after the first five characters of activeLevel; int.Parse
        // throws if that part is not a number.
        int location = int.Parse(Progress.game.activeLevel.Substring(5));
        // Later locations get their background on the location change; the first one gets it here.
        if (Entrance.useParallax) ParallaxSystem.Create(Camera.main.transform, location);
        // BuildLevel places the first pattern and returns the level distance that RaceLogic.Init
        // receives, so it has to run first.
        RaceLogic.Init(BuildLevel(Game.CurrentScene, location), Entrance.useCar, Entrance.useGUI);
        InitEnemies();
    }

    /// <summary>
    /// Toggles repeating of the current pattern on the enabled generator and raises the matching
    /// pause or resume event; with no enabled generator nothing happens.
    /// </summary>
    public static void SetLoopPattern( bool loop)
    {
        if (instance == null)
            return;
        instance.patternIsLooped = loop;
        if (loop)
            OnDistancePaused();
        else
            OnDistanceResumed();
    }

    public static float DistanceWithoutBonusAndLoop(float realPosition)
    {
        if (instance == null)
            return realPosition;
        return instance.CountDistanceWithoutBonusAndLoop(realPosition);
    }

    /// <summary>
    /// Subtracts the parts of a world x that fall inside patterns marked skipped. Each skipped
    /// pattern wholly behind the position counts its full width ds, and one containing the position
    /// counts the part already covered. Example: skipped spans 100–300 and 500–700 with
    /// realPosition 600 give togls = 200 + 100 = 300, so the result is 300 plus
    /// skippedBossesDistance. A position exactly on minX or maxX, or before a pattern, adds nothing
    /// for it.
    /// </summary>
    private float CountDistanceWithoutBonusAndLoop(float realPosition)
    {
        float togls = 0;
        for (int i = levelPatterns.Count - 1; i >= 0; --i)
        {
            if (levelPatterns[i].isSkipped)
            {
                if (realPosition < levelPatterns[i].maxX && realPosition > levelPatterns[i].minX)
                {
                    togls += realPosition - levelPatterns[i].minX;
                }
                else if (realPosition > levelPatterns[i].maxX)
                {
                    togls += levelPatterns[i].ds;
                }
                else
                {
                    continue;
                }
            }
        }
        return realPosition - togls + skippedBossesDistance;
    }

    /// <summary>
    /// Creates each requested generator once, as a child of this object. A generator that already
    /// exists is kept, so repeated calls add only the missing ones.
    /// </summary>
    public void Init(bool useGround = true, bool useDecor = true, bool useCollectible = true, bool useObjects = true, bool useTriggers = true, bool useEnemies = true, bool usePrefabs = true)
    {
        if (followCamera == null)
            followCamera = Camera.main;
        if (useGround && ground == null)
        {
            var go = new GameObject("_ground");
            go.transform.parent = transform;
            ground = go.AddComponent <GroundGenerator>();
            var prefab = Resources.Load("Ground") as GameObject;
            ground.Init(go.transform, prefab, followCamera, 100f, 40);
        }
        if (useDecor && decor == null)
        {
            var go = new GameObject("_decor");
            go.transform.parent = transform;
            decor = go.AddComponent<DecorGenerator>();
            var prefab = Resources.Load("Object_Decor") as GameObject;
            decor.Init(go.transform, prefab, followCamera, 40f, 120);
        }
        if (useCollectible && collectible == null)
        {
            var go = new GameObject("_collectible");
            go.transform.parent = transform;
            collectible = go.AddComponent<CollectibleGenerator>();
            var prefab = Resources.Load("Object_Collectible") as GameObject;
            collectible.Init(go.transform, prefab, followCamera, 20f, 50);
        }
        if (useObjects && simpleObjects == null)
        {
            var go = new GameObject("_simpleObjects");
            go.transform.parent = transform;
            simpleObjects = go.AddComponent<ObjectGenerator>();
            var prefab = Resources.Load("Object_Dynamic") as GameObject;
            simpleObjects.Init(go.transform, prefab, followCamera, 40f, 60);
        }

        if (useTriggers && triggers == null)
        {
            var go = new GameObject("_triggers");
            go.transform.parent = transform;
            triggers = go.AddComponent<TriggerGenerator>();
            var prefab = Resources.Load("Object_Trigger") as GameObject;
            triggers.Init(go.transform, prefab, followCamera, 20f, 10);
        }
        if (useEnemies && enemies == null)
        {
            var go = new GameObject("_enemies");
            go.transform.parent = transform;
            enemies = go.AddComponent<EnemyGenerator>();
            // Enemies take their prefabs from enemyHolder instead of a Resources asset, so
            // enemyHolder must be set when useEnemies is true.
            enemies.InitCustom(go.transform, followCamera, 50f, 10, enemyHolder.allEnemies.ToArray());
        }
        if (usePrefabs && prefabGenerator == null)
        {
            var go = new GameObject("_prefabs");
            go.transform.parent = transform;
            prefabGenerator = go.AddComponent<OtherPrefabsGenerator>();
            // This generator receives its prefabs by name rather than as one loaded prefab.
            prefabGenerator.InitCustom(go.transform, followCamera, 20f, 5, "Dcr_Bonus_Candy", "Dcr_shooter1", "Dcr_shooter2", "Dcr_shooter3", "enemy_1_blue_decor", "enemy_1_green_decor", "enemy_1_red_decor", "enemy_1_yellow_decor", "gun", "Dcr_shooter3_Loc3");
        }
    }

	public void InitEnemies()
	{
        // Does nothing when Init did not create the enemy generator.
        if(enemies)
		    enemies.EnemyesEvents (enemyHolder.allEnemies.ToArray());
	}

    /// <summary>
    /// The distance is measured before the first name is taken from the queue, so it covers every
    /// queued pattern except tutorial, long and first_task ones. On a test level that distance
    /// still belongs to the requested location, while patterns come from location 5.
    /// </summary>
    public float BuildLevel( Game.Scene type, int location)
    {
        currentLevel = location;
        transformCamera = followCamera.transform;
        lastPosition = startDX;
        float buildDistance = GetLevelDistance();
        string name = string.Empty;
        if (Entrance.isTestLevel)
        {
            currentLevel = 5;
            location = 5;
        }

        levelType = type;
        switch (type)
        {
            case Game.Scene.Trip:
                // Takes the first queued name for this 1-based location; an empty queue throws.
                name = levelNodes[location - 1].patternNames[0];
                levelNodes[location - 1].patternNames.RemoveAt(0);
                currentPattern = name;
                if (!Entrance.isTestLevel)
                    startDX = lastPosition = startDX + Vector2.right * CalculateStartDX();
                break;
            case Game.Scene.TripEndless:
                name = endlessLevelNode.patternNames[0];
                endlessLevelNode.patternNames.RemoveAt(0);
                // Endless runs start 15000 units to the right; GenerateEnemiesOnPattern subtracts
                // the same 15000 when matching spawn areas.
                startDX = lastPosition = startDX + Vector2.right * 15000f;
                // Spawn settings come from the EndlessAIs text asset. Boss prefab names are
                // gathered so GenerateEnemiesOnPattern can allow at most one boss per pattern.
                endlessAis = XML.Deserialize<EndlessAIs>(Resources.Load<TextAsset>("EndlessAIs").text);
                enemyHolder.allEnemies.FindAll(ec => ec.Type == EnemyController.enemyType.bossEnemy).ForEach(ec => bossesNames.Add(ec.gameObject.name));
                SortRandomPatterns();
                break;
        }
        AddPatternToLevel(name);
        FBAvatarSpawner.Create();
        // Enabling starts Update's streaming only after the first pattern is in place.
        enabled = true;
        return buildDistance;
    }

    /// <summary>
    /// GetLevelDistance reads currentLevel, so each level is measured by setting it in turn, and
    /// the original value is restored afterwards. Queues already partly used in play are measured
    /// as they are now.
    /// </summary>
    public void CalculateTotalDistancesOnLevels()
    {
        var temp = currentLevel;
        for (int i = 1; i <= Progress.game.gameLevels.list.Count; i++)
        {
            currentLevel = i;
            Progress.game.fullDistancesOnLevels[i - 1] = GetLevelDistance();
        }
        currentLevel = temp;
    }

    /// <summary>
    /// Sums GetLevelDistance over levels 1 to currentLevel - 1 with the same swap and restore of
    /// currentLevel; level 1 yields 0.
    /// </summary>
    private float CalculateStartDX()
    {
        float result = 0;
        int temp = currentLevel;
        for (int i = 1; i < temp; ++i)
        {
            currentLevel = i;
            result += GetLevelDistance();
        }
        currentLevel = temp;
        return result;
    }

    private void Update()
    {
        // Aspect times orthographicSize is half the visible width. Example: camera at x = 0 with
        // size 10 and aspect 1.6 appends a pattern while lastPosition.x is below 116. Only one
        // pattern is appended per frame.
        if ((lastPosition.x - transformCamera.position.x) - followCamera.aspect * followCamera.orthographicSize < 100) //placed decors < camera.pos.x + half a screen
        {
            AddPatternToLevel(getNextPatternName());
        }
    }

    /// <summary>
    /// Chooses the next name and stores it as currentPattern. In Trip, looping repeats
    /// currentPattern. Otherwise the level queue is used, and once it is empty the next level's
    /// queue takes over; a test level instead ends the level.
    /// </summary>
    private string getNextPatternName()
    {
        string patternName = string.Empty;
        switch (levelType)
        {
            case Game.Scene.Trip:
                if (!bonusPatternUsed && !patternIsLooped && lastPosition.x > Progress.statistics.distanceMaxReached && Progress.statistics.distanceMaxReached > 500)
                    patternName = InsertBonusPattern();
                if (!string.IsNullOrEmpty(patternName))
                {
                    bonusPatternUsed = true;
                    break;
                }
                if (patternIsLooped)
                {
                    patternName = currentPattern;
                }
                else
                {
                    if (levelNodes[currentLevel - 1].patternNames.Count > 0)
                    {
                        patternName = levelNodes[currentLevel - 1].patternNames[0];
                        levelNodes[currentLevel - 1].patternNames.RemoveAt(0);
                    }
                    else
                    {
                        if (Entrance.isTestLevel)
                        {
							ChangeLocationEffects.OnChangeLocationAnimationStarted += OnChangeLocation;
						    ChangeLocationEffects.OnLevelFinished();
                            // Returning here leaves currentPattern unchanged. The handler loads
                            // the map scene once the location change animation starts.
                            return currentPattern;
                        }
                        else
                        {
                            SetNewPatternsPack();
                            patternName = levelNodes[currentLevel - 1].patternNames[0];
                            levelNodes[currentLevel - 1].patternNames.RemoveAt(0);
                            // This break skips the tutorial and Pattern_Pat_sentiel_05 checks for
                            // the first pattern of the new level.
                            break;
                        }
					}

                    // Once the race tutorial has been shown, tutorial-like names are passed over
                    // by recursing to the next name. Otherwise looping is switched on, without
                    // raising OnDistancePaused as SetLoopPattern would.
                    if (patternName.ToLower().Contains("tutorial") || patternName.ToLower().Contains("_t_") || patternName.ToLower().Contains("first_task"))
                    {
                        if (Progress.tutorial.isRaceShown)
                        {
                            return getNextPatternName();
                        }
                        patternIsLooped = true;
                    }

                    // While fewer of these patterns have been met than Progress.game.bossLevel,
                    // this one is replaced by the next queued name. Its length, from origin to the
                    // end of its last ground curve, goes into skippedBossesDistance. The counter
                    // grows either way.
                    if (patternName.Equals("Pattern_Pat_sentiel_05"))
                    {
                        if (bossesSkipped < Progress.game.bossLevel)
                        {
                            PatternNode pattern = allPatterns.Find(p => p.name == patternName);
                            skippedBossesDistance += pattern.grounds[pattern.grounds.Count - 1].position.x + pattern.grounds[pattern.grounds.Count - 1].P3.x;
                            patternName = levelNodes[currentLevel - 1].patternNames[0];
                            levelNodes[currentLevel - 1].patternNames.RemoveAt(0);
                        }
                        bossesSkipped++;
                    }
                }
                break;
            case Game.Scene.TripEndless:
                patternName = endlessLevelNode.patternNames[0];
                endlessLevelNode.patternNames.RemoveAt(0);
                // Moving the name to the back makes endless mode repeat the shuffled order
                // forever.
                endlessLevelNode.patternNames.Add(patternName);
                break;
        }
        currentPattern = patternName;
        return patternName;
    }
    
    private void OnChangeLocation()
    {
        ChangeLocationEffects.OnChangeLocationAnimationStarted -= OnChangeLocation;
		Game.LoadLevel(Game.Scene.Map);
    }

    /// <summary>
    /// Starts from startDX.x and adds each queued pattern's width, from its first ground's x to the
    /// end of its last ground curve. Names containing tutorial, long or first_task are left out.
    /// Example: startDX.x = -80 and two counted patterns, each with first ground at 0 and last
    /// ground at 900 with P3.x 100, give -80 + 1000 + 1000 = 1920.
    /// </summary>
    public float GetLevelDistance()
    {
        float result = startDX.x;
        for (int i = 0; i < levelNodes[currentLevel - 1].patternNames.Count; i++)
        {
            if (levelNodes[currentLevel - 1].patternNames[i].ToLower().Contains("tutorial") || levelNodes[currentLevel - 1].patternNames[i].ToLower().Contains("long")
                || levelNodes[currentLevel - 1].patternNames[i].ToLower().Contains("first_task"))
                continue;
            PatternNode pn = allPatterns.Find(p => p.name.Equals(levelNodes[currentLevel - 1].patternNames[i]));
            result += pn.grounds[pn.grounds.Count - 1].position.x + pn.grounds[pn.grounds.Count - 1].P3.x - pn.grounds[0].position.x;
        }
        return result;
    }

    /// <summary>
    /// Picks one pattern uniformly at random from those whose name contains platform.
    /// </summary>
    private string InsertBonusPattern()
    {
        var bonusPatterns = new List<string>();
        foreach (var p in allPatterns)
        {
            if (p.name.ToLower().Contains("platform"))
                bonusPatterns.Add(p.name);
        }

        var random = new System.Random();
        var index = random.Next(0, bonusPatterns.Count);
        return bonusPatterns[index];
    }
    /// <summary>
    /// Fisher–Yates shuffle: each position n, from the end down, swaps with a random index in 0..n,
    /// so every order is equally likely.
    /// </summary>
    private void SortRandomPatterns()
    {
        System.Random rand = new System.Random();
        int n = endlessLevelNode.patternNames.Count - 1;
        for(; n > 0; --n)
        {
            int k = rand.Next(n + 1);
            var value = endlessLevelNode.patternNames[k];
            endlessLevelNode.patternNames[k] = endlessLevelNode.patternNames[n];
            endlessLevelNode.patternNames[n] = value;
        }
    }

    /// <summary>
    /// Places one pattern. GetNewPattern clones and offsets it, each node list goes to its
    /// generator if that generator exists, and the pattern's x range is recorded. Endless mode
    /// generates enemies. Trip uses the pattern's own enemies, except while looping a pattern whose
    /// name lacks first_task.
    /// </summary>
    private void AddPatternToLevel( object name)
    {
        PatternNode pattern = GetNewPattern((string)name);
        if ((bool)ground)
            ground.AddObjects(pattern.grounds);

        if ((bool)decor)
            decor.AddObjects(pattern.decors);

        if ((bool)collectible)
            collectible.AddObjects(pattern.collectibles);

        if ((bool)simpleObjects)
            simpleObjects.AddObjects(pattern.objects);

        if ((bool)triggers)
            triggers.AddObjects(pattern.triggers);

        if ((bool)prefabGenerator)
            prefabGenerator.AddObjects(pattern.otherPrefabs);

        // The recorded range runs from the first ground's x to the end of the last ground curve,
        // the same end GetNewPattern moved lastPosition to.
        levelPatterns.Add(new GeneratedLevelPatterns( name as string, pattern.grounds[0].position.x, pattern.grounds[pattern.grounds.Count - 1].position.x + pattern.grounds[pattern.grounds.Count - 1].P3.x));

        if (levelType == Game.Scene.TripEndless)
        {
            if ((bool)enemies)
                enemies.AddObjects(GenerateEnemiesOnPattern(pattern.grounds));
        }
        else
        {
            if (patternIsLooped && !(name as string).ToLower().Contains("first_task"))
            {
            }
            else if ((bool)enemies)
                enemies.AddObjects(pattern.enemies);
        }

        // CountDistanceWithoutBonusAndLoop removes ranges marked here from the reported distance.
        if (patternIsLooped || (name as string).ToLower().Contains("tutorial") || (name as string).ToLower().Contains("long") || (name as string).ToLower().Contains("first_task"))
            levelPatterns[levelPatterns.Count - 1].isSkipped = true;
    }

    /// <summary>
    /// Works on pattern.Clone() rather than the stored template, and shifts every node by
    /// lastPosition, including decors nested inside objects. An unknown name returns a new
    /// PatternNode and leaves lastPosition unchanged.
    /// </summary>
    private PatternNode GetNewPattern( string name)
    {
        PatternNode pattern = allPatterns.Find(p => p.name.Equals(name));
        
        if (pattern == null)
            return new PatternNode();
        
        PatternNode newPattern = pattern.Clone();

        newPattern.grounds.ForEach( node => node.position = node.position + lastPosition);
        newPattern.decors.ForEach( node => node.position = node.position + lastPosition);
        newPattern.collectibles.ForEach(node => node.position = node.position + lastPosition);
		newPattern.enemies.ForEach (node => node.position = node.position + lastPosition);
        newPattern.objects.ForEach(node =>
        {
            node.position = node.position + lastPosition;
            node.decors.ForEach( n => n.position = n.position + lastPosition);
        });
        newPattern.triggers.ForEach(node => node.position = node.position + lastPosition);
        newPattern.otherPrefabs.ForEach(node => node.position = node.position + lastPosition);
        // P3 is relative to its ground's position, so this is the end of the last ground curve,
        // where the next pattern will start.
        lastPosition = newPattern.grounds[newPattern.grounds.Count - 1].position + newPattern.grounds[newPattern.grounds.Count - 1].P3;

        return newPattern;
    }
	
    /// <summary>
    /// Starts a cursor at the pattern's left x and places one randomly chosen AI every dispersion
    /// units until the cursor reaches the right end. Areas are in thousands of units from the 15000
    /// start. Example: a pattern at world x 17000–18500 maps to 2000–3500 and matches settings with
    /// Area.x &lt; 2 and Area.y &gt; 3.5.
    /// </summary>
    private List<EnemyNode> GenerateEnemiesOnPattern( List<GroundNode> groundList)
    {
        var newGroundList = new List<GroundNode>();
        foreach (var gn in groundList)
            newGroundList.Add(gn.Clone());

        float min = groundList[0].position.x;
        float max = groundList[groundList.Count - 1].position.x + groundList[groundList.Count - 1].P3.x;
        List<EnemyNode> result = new List<EnemyNode>();

        var random = new System.Random();
        // The first maxPerDistance entry whose upper bound reaches the pattern's end supplies
        // MaxCount as the spacing between enemies; with no match the spacing is 100.
        var maxPerDistance = endlessAis.maxPerDistance.Find(n => max - 15000f <= n.Area.y * 1000f);
        var dispersion = maxPerDistance == null ? 100f : maxPerDistance.MaxCount;
		var AIInPattern = new List<EndlessAISettings>();
        AIInPattern.AddRange(endlessAis.settings.FindAll(n => min - 15000f > n.Area.x * 1000f && max - 15000f < n.Area.y * 1000f));
		bool bossExist = false;
        // Ends when the cursor passes max or no eligible settings remain.
        while (min < max && AIInPattern.Count > 0)
        {
			var nextEnemy = AIInPattern[ random.Next( 0, AIInPattern.Count)];
			
            // A boss drawn after one was placed is dropped from the choices, so the loop still
            // ends when only bosses remain.
            if (bossExist && bossesNames.Contains (nextEnemy.AIName))
            {
                AIInPattern.Remove(nextEnemy);
                continue;
            }
          
			var node = new EnemyNode();
			node.name = nextEnemy.AIName;

			// The enemy goes on the ground segment holding the cursor, at a random 10–89% along
			// its Bezier curve and 10 units above it; two named kinds go 10 units higher.
			var groundNode = getNearestGround(newGroundList, min);
			var point = getBezierCoordinates(Vector2.zero, groundNode.P1, groundNode.P2,
								groundNode.P3, random.Next(10, 90) / 100f);
			node.position = point + groundNode.position + Vector2.up * 10f + (node.name.Equals("Dcr_Enemy_02") || node.name.Equals("Dcr_Senti_01") ? Vector2.up * 10 : Vector2.zero);
			node.healthMultipl = nextEnemy.HealthMultiplier;
			node.damageMultipl = nextEnemy.DamageMultiplier;

			result.Add(node);
			if (bossesNames.Contains (nextEnemy.AIName))
				bossExist = true;

			min += dispersion;
        }
        result.Sort(new PositionComparer());
        return result;
    }

    /// <summary>
    /// Returns the first segment whose open x interval strictly contains the position, and
    /// otherwise the first segment, for example at a segment boundary.
    /// </summary>
    private GroundNode getNearestGround(List<GroundNode> nodes, float realPosition)
    {
        for( int i = 0; i < nodes.Count; ++i)
            if (realPosition > nodes[i].position.x && realPosition < nodes[i].position.x + nodes[i].P3.x)
            {
                return nodes[i];
            }
        return nodes[0];
    }
    private Vector2 getBezierCoordinates(Vector2 pP0, Vector2 pP1, Vector2 pP2, Vector2 pP3, float pPercentages)
    {
        return getBezierCoordinates( pP0.x, pP0.y, pP1.x, pP1.y, pP2.x, pP2.y, pP3.x, pP3.y, pPercentages);
    }

    /// <summary>
    /// Cubic Bezier per axis: (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t) t^2 P2 + t^3 P3. With P0 = P1 =
    /// P2 = 0, P3 = (100, 0) and t = 0.5, x = 0.125 * 100 = 12.5.
    /// </summary>
    private Vector2 getBezierCoordinates(float pX0, float pY0, float pX1, float pY1, float pX2, float pY2, float pX3, float pY3, float pPercentages)
    {
        float pPercentages_ = pPercentages;
        float pPercentages_m1 = 1 - pPercentages;
        float pPercentages2 = pPercentages * pPercentages;
        float pPercentages_m12 = pPercentages_m1 * pPercentages_m1;
        float pPercentages_m13 = pPercentages_m12 * pPercentages_m1;
        float pPercentages3 = pPercentages2 * pPercentages;
        float pPercentages_mul_3_mul_pPercentages_m12 = 3 * pPercentages_m12 * pPercentages;
        float pPercentages_mul_3_mul_pPercentages_m1_mul_pPercentages2 = 3 * pPercentages_m1 * pPercentages2;
        var result = pPercentages_m13 * pX0 + pPercentages_mul_3_mul_pPercentages_m12 * pX1 + pPercentages_mul_3_mul_pPercentages_m1_mul_pPercentages2 * pX2 + pPercentages3 * pX3;
        var result2 = pPercentages_m13 * pY0 + pPercentages_mul_3_mul_pPercentages_m12 * pY1 + pPercentages_mul_3_mul_pPercentages_m1_mul_pPercentages2 * pY2 + pPercentages3 * pY3;

        return new Vector2(result, result2);
    }

    /// <summary>
    /// Moves to the next level's queue; callers then read levelNodes[currentLevel - 1] directly.
    /// </summary>
    public void SetNewPatternsPack()
    {
        currentLevel = currentLevel + 1;
    }

    /// <summary>
    /// World x span of one placed pattern. isSkipped excludes the span from the reported distance.
    /// </summary>
    [Serializable]
    public class GeneratedLevelPatterns
    {
        public string name;
        public float minX;
        public float maxX;
        public bool isSkipped;

        public GeneratedLevelPatterns( string name, float minX, float maxX, bool isSkipped = false)
        {
            this.name = name;
            this.minX = minX;
            this.maxX = maxX;
            this.isSkipped = isSkipped;
        }

        /// <summary>
        /// Full width of the span, subtracted once the position is past maxX.
        /// </summary>
        public float ds
        {
            get { return maxX - minX; }
        }
    }
}
