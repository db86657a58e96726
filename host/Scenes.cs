// The scenes and prefabs the engine would load, built in code: the objects, components, inspector
// values and references that the game's scripts read, and nothing more. Art is placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Register must run before any scene loads. It stores a builder for each scene name, and the
/// engine runs that builder when the scene loads, so each load builds fresh objects.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Next and Previous are scene names, and "" means there is none. The enemy factories are
    /// called on each stage build, so every load gets new prefabs. Ambient becomes the player's
    /// ambientSFX.
    /// </summary>
    public class Stage
    {
        public string Scene, Next, Previous, Title, Ambient = "";
        public Func<GameObject> Enemy1, Enemy2, Boss;
    }

    /// <summary>
    /// The order matters. Windows makes one ChapterSelect per entry in this order, and Next and
    /// Previous chain the entries, with "" at both ends of the chain.
    /// </summary>
    public static readonly Stage[] Stages =
    {
        new Stage { Scene = "0_Tutorial_Stage", Next = "1_Rain_Stage", Previous = "", Title = "TRAINING", Enemy1 = () => Roll("RollEnemy", false), Enemy2 = () => Roll("RollEnemy", false), Boss = () => Roll("RollEnemy", false) },
        new Stage { Scene = "1_Rain_Stage", Next = "2_Fire_Stage", Previous = "0_Tutorial_Stage", Title = "CHAPTER 1 - RAIN", Ambient = "thunder", Enemy1 = Charge, Enemy2 = Range, Boss = TwoFacedBoss },
        new Stage { Scene = "2_Fire_Stage", Next = "3_Ice_Stage", Previous = "1_Rain_Stage", Title = "CHAPTER 2 - FIRE", Enemy1 = () => Roll("RollEnemy", false), Enemy2 = Range, Boss = () => Roll("Hado", false) },
        new Stage { Scene = "3_Ice_Stage", Next = "4_Lightning_Stage", Previous = "2_Fire_Stage", Title = "CHAPTER 3 - ICE", Enemy1 = () => Roll("FreezeRollEnemy", true), Enemy2 = Charge, Boss = TwoFacedBoss },
        new Stage { Scene = "4_Lightning_Stage", Next = "5_Survival_Stage", Previous = "3_Ice_Stage", Title = "CHAPTER 4 - LIGHTNING", Ambient = "thunder", Enemy1 = Charge, Enemy2 = Range, Boss = PhantomBoss },
        new Stage { Scene = "5_Survival_Stage", Next = "", Previous = "4_Lightning_Stage", Title = "SURVIVAL", Enemy1 = Charge, Enemy2 = Range, Boss = TwoFacedBoss },
    };

    /// <summary>
    /// Both libraries are filled by Register. Player, effects and UI sprites use library, and every
    /// enemy body uses enemyLibrary.
    /// </summary>
    static tk2dSpriteAnimation library, enemyLibrary;
    /// <summary>
    /// BuildStage sets this before it calls the enemy factories, so PhantomBoss hands each boss the
    /// player of the stage being built.
    /// </summary>
    static Player player;
    /// <summary>
    /// A per-stage cache of effect prefabs by name. BuildStage clears it first, so each stage build
    /// makes its own effects and shares them among all of its enemies.
    /// </summary>
    static readonly Dictionary<string, GameObject> fx = new Dictionary<string, GameObject>();

    public static void Register()
    {
        library = new tk2dSpriteAnimation();
        // Each entry is either "Name" or "Name:frames", and frames defaults to 6. "Attack1:18"
        // gives 18 frames, and "Idle" gives 6 frames. A clip loops when its name contains Idle,
        // Loop or Float, as AirIdle, DownLoop, SpawnLoop and OrbFloat do.
        foreach (var clip in ("Air1 Air2 Air3 Air4 AirDashBack AirDashForward AirIdle Attack Attack1:18 Attack2 AttackLines Charge ChargeAttack ChargeMoving " +
            "Counter:8 Dance:12 Death:7 DeathFinal:7 Down DownLand DownLoop DummyDeath DummyHit Dust Execution:24 Execution2:16 Freeze:18 FreezeShatter Gun1:4 GunAir1:4 " +
            "GunSwitch HandCharge HandSwipe HandTap HandTouch HandTouchDouble HandTouchLeft Hide Hit HitAir HitBack HitFly:8 HitForward HitSpecial Idle " +
            "Light1:4 Light2:4 Light3:4 Light4:4 Light5:5 OrbCollect OrbFloat Projectile ProjectileHit ProjectileHitSpecial ProjectileReturn Roll " +
            "Spawn:9 SpawnLoop SpecialAttack:8 SpecialAttackCharge SpecialAttackGun SwordSwitch ThumbsUp UP").Split(' '))
        {
            var parts = clip.Split(':');
            library.clips.Add(new tk2dSpriteAnimationClip
            {
                name = parts[0], frames = parts.Length > 1 ? int.Parse(parts[1]) : 6,
                loop = parts[0].Contains("Idle") || parts[0].Contains("Loop") || parts[0].Contains("Float")
            });
        }
        // The enemies' idle is a one-shot: their Update decides again each time it ends.
        enemyLibrary = new tk2dSpriteAnimation { clips = library.clips.Select(c => c.name != "Idle" ? c : new tk2dSpriteAnimationClip { name = c.name, frames = c.frames }).ToList() };

        Engine.RegisterScene("Startup", () => Obj("Startup").AddComponent<Startup>());
        Engine.RegisterScene("Intro", Intro);
        // Each registered builder captures its own Stage.
        foreach (var s in Stages) { var stage = s; Engine.RegisterScene(stage.Scene, () => BuildStage(stage, false)); }
        // The ending is built with ending = true, which gives it no score manager, background,
        // spawner, menu or windows. Its Next is "Credits".
        Engine.RegisterScene("6_End", () => BuildStage(new Stage { Scene = "6_End", Next = "Credits", Previous = "", Title = "" }, true));
        Engine.RegisterScene("Credits", CreditsScene);

        Engine.RegisterPrefab("UI/StoryPopup", Prefab("StoryPopup", go =>
        {
            var p = go.AddComponent<StoryPopup>();
            p.nameText = Text("Name", go.transform, "");
            p.dialogText = Text("Dialog", go.transform, "");
            p.icon = Obj("Icon", go.transform).AddComponent<tk2dSprite>();
        }));
        Engine.RegisterPrefab("UI/MissionBar", Prefab("MissionBar", go =>
        {
            var m = go.AddComponent<MissionBar>();
            m.missionDescriptionText = Text("Description", go.transform, "");
            m.progressBar = Obj("Progress", go.transform).AddComponent<tk2dUIProgressBar>();
            m.icon = Obj("Icon", go.transform).AddComponent<tk2dSprite>();
            // MissionIcons is a separate asset, not a child of the bar. The bar keeps only a
            // reference to its collection data.
            var icons = Prefab("MissionIcons", i => i.AddComponent<tk2dSpriteCollectionData>());
            m.icons = icons.GetComponent<tk2dSpriteCollectionData>();
        }));
        Engine.RegisterPrefab("UI/OptionsMenu", Prefab("OptionsMenu", go =>
        {
            var o = go.AddComponent<OptionsMenu>();
            o.soundText = Text("Sound", go.transform, "ON");
            o.difficultyText = Text("Difficulty", go.transform, "NORMAL");
        }));
        Engine.RegisterPrefab("UI/GoogleMenu", Prefab("GoogleMenu", go => go.AddComponent<GoogleMenu>().SignInText = Text("SignIn", go.transform, "OUT")));
        Engine.RegisterPrefab("UI/PauseMenu", Prefab("PauseMenu", go => go.AddComponent<PauseMenu>().soundText = Text("Sound", go.transform, "ON")));
        Engine.RegisterPrefab("Prefabs/Vortex", Prefab("Vortex", go => go.AddComponent<ParticleSystem>()));
        Engine.RegisterPrefab("Prefabs/Vortex2", Prefab("Vortex2", go => go.AddComponent<ParticleSystem>()));
    }

    // ---- helpers ----
    static GameObject Obj(string name, Transform parent = null, bool active = true, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // The parent is set before localPosition, so x, y and z are relative to that parent. The
        // active state is applied last.
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    static GameObject Prefab(string name, Action<GameObject> build)
    {
        // The object is made an asset before build runs, so the children that build adds belong to
        // the asset.
        var go = Engine.MakeAsset(new GameObject(name));
        build(go);
        return go;
    }

    static tk2dTextMesh Text(string name, Transform parent, string text, bool active = true)
    {
        var t = Obj(name, parent, active).AddComponent<tk2dTextMesh>();
        t.text = text;
        // Commit runs after the text is set, so the value committed is the one given here.
        t.Commit();
        return t;
    }

    static tk2dSpriteAnimator Animated(GameObject go, string sprite = "", tk2dSpriteAnimation clips = null)
    {
        // An empty sprite name falls back to the object's name: EnemyBody("ChargeEnemy") gets the
        // sprite "ChargeEnemy".
        go.AddComponent<tk2dSprite>().spriteName = sprite == "" ? go.name : sprite;
        var a = go.AddComponent<tk2dSpriteAnimator>();
        a.Library = clips ?? library;
        return a;
    }

    /// <summary>One prefab a name for the stage: an effect (a particle system) unless built otherwise.</summary>
    static GameObject Fx(string name, Action<GameObject> build = null)
    {
        // A cached prefab is rebuilt only when it is missing or now compares equal to null. A
        // later call with a different build gets the prefab made first: within a stage, every
        // RollEnemy and the tutorial object share one Orb, and all enemies share one HitFX.
        if (!fx.TryGetValue(name, out var go) || go == null) fx[name] = go = Prefab(name, build ?? (g => g.AddComponent<ParticleSystem>()));
        return go;
    }

    static void Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var b = go.AddComponent<BoxCollider>();
        b.center = center; b.size = size; b.isTrigger = trigger;
    }

    /// <summary>
    /// The object gets an opaque black renderer. Every Blank here is named Black and goes into a
    /// black field.
    /// </summary>
    static GameObject Blank(string name, Transform parent, bool active = true)
    {
        var go = Obj(name, parent, active);
        go.AddComponent<Renderer>().material.color = new Color(0, 0, 0, 1);
        return go;
    }

    /// <summary>
    /// Unlike Text, this uses a GUIText and starts inactive unless told otherwise.
    /// </summary>
    static GameObject Caption(string name, Transform parent, string text, bool active = false)
    {
        var go = Obj(name, parent, active);
        go.AddComponent<GUIText>().text = text;
        return go;
    }

    // ---- prefabs of enemies and effects ----
    static GameObject EnemyBody(string name)
    {
        var go = Engine.MakeAsset(new GameObject(name));
        go.tag = "Enemy";
        Animated(go, "", enemyLibrary);
        // The box is 3 high and centred 1.5 up, so it spans y 0 to 3, from the body's origin
        // upward.
        Box(go, new Vector3(0, 1.5f, 0), new Vector3(1, 3, 1));
        return go;
    }

    static GameObject Orb() => Fx("Orb", go =>
    {
        Animated(go);
        go.AddComponent<Collectible>();
        var s = go.AddComponent<SphereCollider>();
        // The collider sits 13 units toward negative z from the orb's origin.
        s.center = new Vector3(0, 0, -13); s.radius = 1f;
    });

    static GameObject Charge()
    {
        var go = EnemyBody("ChargeEnemy");
        var e = go.AddComponent<ChargeEnemy>();
        e.maxRollDistance = 15; e.attackRange = 8; e.maxDecisionTime = 2f; e.attackDamageWaitTime = 0.6f; e.attackRadius = 1.5f; e.attackPower = 10;
        e.health = 40; e.speed = 0.3f; e.attackFX = Fx("HitFX"); e.soundFX = "boom2"; e.specialHitFX = "boom3";
        return go;
    }

    static Projectile Shot(GameObject owner)
    {
        // The projectile is an inactive child that starts 2 units above its owner, so each ranged
        // prefab carries its own Shot.
        var go = Obj("Projectile", owner.transform, false, 0, 2, 0);
        var p = go.AddComponent<Projectile>();
        p.myAnim = Animated(go);
        p.OriginalSpeed = p.speed = 0.4f; p.attackRadius = 1; p.lifetime = 3f; p.attackPower = 10;
        // ReturnPosition is a child 0.5 above the projectile.
        p.returnPosition = Obj("ReturnPosition", go.transform, true, 0, 0.5f, 0).transform;
        p.attackFX = Fx("HitFX"); p.specialHitSFX = "boom3";
        return p;
    }

    static GameObject Range()
    {
        var go = EnemyBody("RangeEnemy");
        var e = go.AddComponent<RangeEnemy>();
        e.maxRollDistance = 15; e.attackRange = 10; e.maxDecisionTime = 2f; e.attackDamageWaitTime = 0.5f; e.attackRadius = 1f; e.health = 30; e.attackPower = 10;
        e.soundFX = "boom2"; e.preprojectileFX = Fx("PreProjectileFX");
        e.projectile = Shot(go); e.projectileLaunch = go.transform;
        return go;
    }

    static GameObject Roll(string name, bool freezing)
    {
        var go = EnemyBody(name);
        // Hado differs from the other roll enemies only in this extra component. Otherwise the
        // roll variants differ only by name and by the freezing flag.
        if (name == "Hado") go.AddComponent<Hado>();
        var e = go.AddComponent<RollEnemy>();
        e.statusEffect = freezing; e.maxRollDistance = 15; e.attackRange = 3; e.maxDecisionTime = 2f; e.attackDamageWaitTime = 0.5f; e.attackRadius = 1.5f;
        e.health = 40; e.attackPower = 10; e.attackFX = Fx("HitFX"); e.soundFX = "boom2"; e.specialHitFX = "boom3"; e.orb = Orb();
        return go;
    }

    static GameObject TwoFacedBoss()
    {
        // One object carries all three components. BossEnemyBoss points at both AIs, and each AI
        // points back at it through bossEnemyBoss.
        var go = EnemyBody("BossEnemyBoss");
        var boss = go.AddComponent<BossEnemyBoss>();
        var c = go.AddComponent<BossEnemyCharged>();
        var r = go.AddComponent<BossEnemyRanged>();
        boss.chargeAI = c; boss.rangeAI = r; boss.weatherFX = Fx("WeatherFX");
        // The chained assignment sets maxRollDistance to 15 on both AIs. The charged AI starts at
        // health 300 and has level thresholds of 200 and 100.
        c.maxRollDistance = r.maxRollDistance = 15; c.attackRange = 8; c.maxDecisionTime = 2.5f; c.attackDamageWaitTime = 0.6f; c.attackRadius = 2f; c.levelOneHealth = 200; c.levelTwoHealth = 100;
        c.health = 300; c.speed = 0.4f; c.attackPower = 15; c.attackFX = Fx("HitFX"); c.soundFX = "boom2"; c.firstAttack = "Attack1"; c.secondAttack = "Attack2";
        c.bossEnemyBoss = boss; c.specialHitFX = "boom3"; c.spawnSFX = "thunder"; c.disappearSFX = "vacuum"; c.sneakSFX = "sword3"; c.chargeSFX = "grunt4"; c.deathSFX = "boom4";
        r.attackRange = 12; r.meleeAttackRange = 3; r.maxDecisionTime = 2f; r.attackDamageWaitTime = 0.5f; r.attackRadius = 2f; r.attackPower = 10; r.health = 200;
        r.attackFX = Fx("HitFX"); r.soundFX = "boom2"; r.firstAttack = "Attack1"; r.secondAttack = "Attack2"; r.bossEnemyBoss = boss; r.specialHitFX = "boom3";
        r.spawnSFX = "thunder"; r.fireballSFX = "gun1"; r.meleeSFX = "sword2"; r.deathSFX = "boom4"; r.preprojectileFX = Fx("PreProjectileFX");
        r.projectile = Shot(go); r.projectileLaunch = go.transform; r.projectileMount = go.transform;
        return go;
    }

    static GameObject PhantomBoss()
    {
        var go = EnemyBody("BossEnemy");
        var b = go.AddComponent<BossEnemy>();
        // This reads the static player, so the boss is only given a player when BuildStage has
        // already set one.
        b.player = player; b.maxRollDistance = 15; b.attackRange = 8; b.maxDecisionTime = 3f; b.attackDamageWaitTime = 0.6f; b.attackRadius = 2f;
        b.levelOneHealth = 200; b.levelTwoHealth = 100; b.health = 300; b.speed = 2f; b.attackPower = 10; b.attackFX = Fx("HitFX");
        return go;
    }

    // ---- scenes ----
    static void Intro()
    {
        // The persistent object holds the save, sound and game-data components together. The sound
        // manager gets three track names.
        var persistent = Obj("PersistantObj");
        persistent.AddComponent<PersistantObj>();
        persistent.AddComponent<SavedData>();
        persistent.AddComponent<SoundManager>().tracks = new List<string> { "Track1", "Track2", "Track3" };
        persistent.AddComponent<GameDataManager>();
        Obj("DebugConfiguration").AddComponent<DebugConfiguration>();
        var select = Obj("LevelSelect").AddComponent<LevelSelect>();
        select.bisong = Obj("TitleCard", null, false);
        select.bisong.AddComponent<tk2dSprite>().spriteName = "TitleCard";
        select.chapterNameText = Caption("ChapterName", null, "A STORY OF TIME");
        // The logo is a child of the chapter caption, which Caption leaves inactive, so the logo
        // is hidden until the caption is shown.
        Obj("Logo", select.chapterNameText.transform).AddComponent<tk2dSprite>().spriteName = "Logo";
        select.black = Blank("Black", null);
        select.flare = Obj("Flare", null, false).AddComponent<LensFlare>();
    }

    static void CreditsScene()
    {
        var c = Obj("Credits").AddComponent<Credits>();
        // Each group is an inactive parent over active caption lines, so activating the parent
        // shows all of its lines at once.
        GameObject Group(string name, params string[] lines)
        {
            var g = Obj(name, null, false);
            foreach (var l in lines) Caption("Line", g.transform, l, true);
            return g;
        }
        c.touchCombat = Group("Title", "A SWIPE AND TAP ACTION GAME");
        c.rennelio = Group("Design", "DESIGN", "The design team");
        c.programmer = Group("Programming", "PROGRAMMING", "The programming team");
        c.voice = Group("Voice", "VOICES", "The voice cast");
        c.music = Group("Music", "MUSIC", "The composers");
        c.testers = Group("Testers", "TESTERS", "Everyone who played it early");
        c.thanks = Group("Thanks", "THANKS", "Friends and family");
        c.memory = Group("Memory", "IN MEMORY", "Of every lost save file");
        c.copyright = Group("Copyright", "ALL RIGHTS RESERVED");
        c.black = Blank("Black", null, false);
    }

    static void BuildStage(Stage s, bool ending)
    {
        // Clearing the cache first makes this stage build new effect prefabs rather than reuse
        // those of the last stage.
        fx.Clear();
        var director = Obj("GameDirector");
        var gd = director.AddComponent<GameDirector>();
        gd.ach = director.AddComponent<Achievements>();
        gd.stageName = s.Scene; gd.nextStageName = s.Next; gd.previousStageName = s.Previous;
        // The URL is set only when the device-list service has one. Otherwise the field keeps its
        // default.
        if (ChartboostSDK.DeviceListService.Url != null) gd.deviceListURL = ChartboostSDK.DeviceListService.Url;
        gd.black = Blank("Black", null);
        gd.chapterNameText = Caption("ChapterName", null, s.Title);

        var managers = Obj("Managers");
        managers.AddComponent<StoryManager>();
        managers.AddComponent<MissionManager>();
        // In the ending, score stays null, and the Unity object test on the next line skips its
        // setup.
        var score = ending ? null : managers.AddComponent<ScoreManager>();
        if (score) { score.normalScore = 10; score.heavyScore = 20; score.scoreMultiplier = 1f; }
        var ai = managers.AddComponent<AIDirector>();
        ai.fireworks = Fx("FireworksFX");
        managers.AddComponent<UpgradeManager>();
        managers.AddComponent<SimpleAchievement>();
        managers.AddComponent<Keyboard_Controller>();
        if (!ending)
        {
            managers.AddComponent<FrameRateWatcher>();
            var bg = Obj("Background").AddComponent<BGDirector>();
            bg.BG = bg.gameObject.AddComponent<tk2dTiledSprite>();
            bg.BG.Collection = bg.gameObject.AddComponent<tk2dSpriteCollectionData>();
            bg.BG.Collection.spriteNames = new List<string> { "Skyline", "Forest", "Temple", "Harbour" };
        }

        var ground = Obj("Ground", null, ending);
        // A trigger box 1000 wide, centred at y 31.6 and z 10. The boundaries at x −60 and 60 are
        // children of it.
        Box(ground, new Vector3(0, 31.6f, 10), new Vector3(1000, 1.2f, 1), true);
        var left = Obj("LeftBoundary", ground.transform, true, -60, 35, 10);
        Box(left, Vector3.zero, new Vector3(1, 20, 1), true);
        var right = Obj("RightBoundary", ground.transform, true, 60, 35, 10);
        Box(right, Vector3.zero, new Vector3(1, 20, 1), true);

        // This camera and ParallaxCam start at the same point, (0, 37, −160).
        var cam2D = Obj("Camera2D", null, true, 0, 37, -160);
        var cc = cam2D.AddComponent<CameraControl>();
        cc.myCamera = cam2D.AddComponent<Camera>();
        Obj("Camera").AddComponent<Pan_Camera>();
        var parallax = Obj("ParallaxCam", null, true, 0, 37, -160);
        var touch = Obj("TouchController", null, false).AddComponent<TouchController>();

        // UI: the ending keeps only the hidden parts that the player's code writes to
        var uiCam = Obj("UICam");
        var hud = Obj("GameplayUI", uiCam.transform);
        var ui = hud.AddComponent<GameplayUI>();
        // A Value of 1 is a full bar. In the ending the bar exists but is hidden.
        ui.progressBarLife = Obj("LifeBar", hud.transform, !ending).AddComponent<tk2dUIProgressBar>();
        ui.progressBarLife.Value = 1f;
        if (!ending) StageHud(gd, score, ui, uiCam.transform);

        // Player
        var guy = Obj("GuyMan", null, ending, 0, 48, 0);
        var anim = Animated(guy);
        guy.AddComponent<Renderer>();
        Box(guy, new Vector3(-0.5f, 1.45f, 0), new Vector3(0.8f, 2.9f, 22));
        var combat = guy.AddComponent<CombatDirector>();
        combat.muzzleFlash = Obj("MuzzleFlash", guy.transform, false, 2, 2, 0);
        var shake = guy.AddComponent<CameraShake>();
        shake.myCam = cc;
        player = guy.AddComponent<Player>();
        player.my2DCamera = cc; player.touchController = touch; player.parallaxCam = parallax;
        player.health = 100;
        // "100%" matches the starting health of 100.
        player.healthMeterText = Text("Health", hud.transform, "100%", !ending);
        player.specialChancesText = Text("Specials", hud.transform, "1", !ending);
        player.leftBoundaryCollider = left.transform; player.rightBoundaryCollider = right.transform;
        player.slash1FX = Fx("SlashFX"); player.downAttackFX = Fx("DownAttackFX");
        player.specialAttackFX = Fx("SpecialFX"); player.specialGunFX = Fx("SpecialGunFX");
        player.GroundFX = Animated(Obj("GroundFX", guy.transform));
        player.statusFX = Animated(Obj("StatusFX", guy.transform, false, 0, 1.5f, 0));
        player.weaponUI = Animated(Obj("WeaponUI", hud.transform, !ending));
        player.groundFXName = "Dust"; player.ambientSFX = s.Ambient;
        player.flare = Obj("Flare", guy.transform, false).AddComponent<LensFlare>();
        // The banner is a hidden child of the 2D camera, 2.9 below it.
        player.brosJ = Obj("VoiceBanner", cam2D.transform, false, 0, -2.9f, 0);
        player.brosJ.AddComponent<tk2dSprite>().spriteName = "VoiceBanner";
        if (ending)
        {
            var end = Obj("EndSequence").AddComponent<EndSequence>();
            end.stageName = s.Scene; end.black = gd.black; end.chapterNameText = gd.chapterNameText;
            end.flare = Obj("Flare", end.transform, false).AddComponent<LensFlare>();
            // The ending stops here, so it has no spotlight, spawner, menu, windows or director
            // for the tutorial or survival.
            return;
        }
        Obj("Spotlight", null, true, 0, 53, 0).AddComponent<SpotlightTracking>().target = guy;

        var spawner = Obj("EnemySpawner", null, false).AddComponent<EnemySpawner>();
        // Each factory is called once per build, after player is set. In TRAINING these calls make
        // three separate RollEnemy assets that share one Orb and one HitFX.
        spawner.enemy1 = s.Enemy1(); spawner.enemy2 = s.Enemy2(); spawner.bossEnemy = s.Boss();
        ai.enemySpawner = spawner;

        var menu = Obj("MainMenu", uiCam.transform).AddComponent<MainMenu>();
        menu.ground = ground; menu.guyMan = guy; menu.enemySpawner = spawner.gameObject; menu.gameplayUI = hud;
        menu.prevButton = Obj("PreviousStage", menu.transform); menu.nextButton = Obj("NextStage", menu.transform);
        gd.mainMenu = menu;
        Windows(uiCam.transform);

        // Tutorial and survival are found by a substring of the scene name, which
        // "0_Tutorial_Stage" and "5_Survival_Stage" contain.
        if (s.Scene.Contains("Tutorial"))
        {
            var tm = Obj("TutorialManager").AddComponent<TutorialManager>();
            tm.enemySpawner = spawner;
            tm.tutorialObject = EnemyBody("TutorialObject");
            var to = tm.tutorialObject.AddComponent<TutorialObject>();
            to.myAnim = tm.tutorialObject.GetComponent<tk2dSpriteAnimator>();
            to.orb = Orb();
        }
        if (s.Scene.Contains("Survival"))
        {
            var sd = Obj("SurvivalDirector").AddComponent<SurvivalDirector>();
            sd.enemySpawner = spawner;
            // The spawner's own prefabs are reused here, together with fresh roll variants. The
            // boss group adds a Hado and a PhantomBoss, which gets the player that is already set.
            sd.enemyGroup = new List<GameObject> { spawner.enemy1, spawner.enemy2, Roll("RollEnemy", false), Roll("FreezeRollEnemy", true) };
            sd.bossEnemyGroup = new List<GameObject> { spawner.bossEnemy, Roll("Hado", false), PhantomBoss() };
        }
    }

    /// <summary>
    /// This is called only when the stage is not the ending, so score is never null here.
    /// </summary>
    static void StageHud(GameDirector gd, ScoreManager score, GameplayUI ui, Transform uiCam)
    {
        // Four anchors at x −8 and y 3, 2, 1 and 0, for i = 1 to 4.
        ui.anchorMidL = Enumerable.Range(1, 4).Select(i => Obj("Anchor" + i, ui.transform, true, -8, 4 - i).transform).ToList();
        ui.anchorTopC = Obj("AnchorTop", ui.transform);
        ui.missionBars = new List<MissionBar>();
        var scoreBar = Obj("ScoreBar", ui.transform).AddComponent<ScoreBar>();
        scoreBar.scoreText = Text("Score", scoreBar.transform, "0");
        scoreBar.starCount = Text("Stars", scoreBar.transform, "0");
        scoreBar.progressBar = Obj("Progress", scoreBar.transform).AddComponent<tk2dUIProgressBar>();
        scoreBar.flare = Obj("Flare", scoreBar.transform, false).AddComponent<LensFlare>();
        ui.scoreBar = scoreBar;
        var combo = Obj("ComboBar", ui.transform).AddComponent<ComboBar>();
        combo.comboBar = Obj("Progress", combo.transform).AddComponent<tk2dUIProgressBar>();
        ui.comboBar = combo;
        gd.timerText = Text("Timer", ui.transform, "0");
        score.totalScoreText = Text("TotalScore", ui.transform, "0");
        score.comboMeterText = Text("Combo", ui.transform, "0");
        score.multiplierText = Text("Multiplier", ui.transform, "X1.0", false);
        var finals = Obj("FinalScores", ui.transform);
        score.offense = Obj("Offense", finals.transform, false); score.offenseText = Text("Value", score.offense.transform, "0");
        score.defense = Obj("Defense", finals.transform, false); score.defenseText = Text("Value", score.defense.transform, "0");
        score.timeObj = Obj("Time", finals.transform, false); score.timeText = Text("Value", score.timeObj.transform, "0");
        // The hint text hangs straight under UICam and starts hidden.
        gd.hintText = Text("HintText", uiCam, "", false);
    }

    /// <summary>
    /// Windows start inactive, and only WindowMenu is made active.
    /// </summary>
    static GameObject Window(string name, Transform parent, bool active = false) => Obj(name, parent, active);

    static void Windows(Transform uiCam)
    {
        var nav = Obj("Windows", uiCam).AddComponent<tk2dUIExtNavigationManager>();
        var menuGo = Window("WindowMenu", nav.transform, true);
        var menu = menuGo.AddComponent<tk2dUIExtDemoWindowMenu>();
        tk2dUIToggleButton Toggle(string name, string method)
        {
            var t = Obj(name, menuGo.transform).AddComponent<tk2dUIToggleButton>();
            // Each toggle sends its method name to the menu object.
            t.sendMessageTarget = menuGo; t.SendMessageOnToggleMethodName = method;
            return t;
        }
        menu.musicButton = Toggle("Music", "OnMusicSettingsClick");
        menu.soundButton = Toggle("Sound", "OnSoundSettingsClick");
        menu.signInButton = Toggle("SignIn", "SignInOut");
        menu.difficultyButton = Obj("Difficulty", menuGo.transform).AddComponent<tk2dUIMultiStateToggleButton>();
        // Index 0 is NORMAL. Screen shows the state name at the toggle's current Index.
        menu.difficultyButton.states = new List<string> { "NORMAL", "HARD", "CRAZY" };
        menu.difficultyButton.sendMessageTarget = menuGo; menu.difficultyButton.SendMessageOnStateToggleMethodName = "SetDifficulty";
        menu.textTipObj = Text("StageTip", menuGo.transform, "Clear 15 levels to open the next chapter", false).gameObject;
        menu.textTip = Text("Tip", menuGo.transform, "Coming soon", false).gameObject;
        var chapters = Obj("Chapters", menuGo.transform);
        foreach (var st in Stages)
        {
            // Each chapter object is named after its stage's scene and has its own hidden "LOCKED"
            // tip.
            var c = Obj(st.Scene, chapters.transform).AddComponent<ChapterSelect>();
            c.textTip = Text("Tip", c.transform, "LOCKED", false).gameObject;
        }
        var demo = Obj("DemoButton", menuGo.transform);
        demo.AddComponent<tk2dSprite>().spriteName = "DemoButton";
        demo.AddComponent<tk2dDemoButtonController>();
        demo.AddComponent<tk2dDemoReloadController>();

        var levels = Window("WindowLevels", nav.transform).AddComponent<tk2dUIExtDemoWindowLevels>();
        levels.levelTexts = new List<tk2dTextMesh>(); levels.starTexts = new List<tk2dTextMesh>();
        // Ten level rows, each with its star text as a child. levelTexts[i − 1] is the text just
        // added for row i.
        for (int i = 1; i <= 10; i++)
        {
            levels.levelTexts.Add(Text("Level" + i, levels.transform, ""));
            levels.starTexts.Add(Text("Stars", levels.levelTexts[i - 1].transform, "0"));
        }
        Window("WindowGame", nav.transform).AddComponent<tk2dUIExtNavigationElement>();
        Text("Title", Window("WindowPaused", nav.transform).AddComponent<tk2dUIExtDemoWindowPaused>().transform, "PAUSED");
        var done = Window("WindowCompleted", nav.transform).AddComponent<tk2dUIExtDemoWindowCompleted>();
        done.scoreText = Text("Score", done.transform, "0");
        done.starsText = Text("Stars", done.transform, "0");
        var store = Window("WindowStore", nav.transform).AddComponent<tk2dUIExtDemoWindowStore>();
        store.pointsText = Text("Points", store.transform, "0");
        store.healthText = Text("Health", store.transform, "0/5");
        store.swordText = Text("Sword", store.transform, "0/5");
        store.gunText = Text("Gun", store.transform, "0/5");
        store.specialText = Text("Special", store.transform, "0/5");
        var missions = Window("WindowMissions", nav.transform).AddComponent<tk2dUIExtDemoWindowMissions>();
        // Twenty entries, named Level1 to Level20.
        missions.entries = Enumerable.Range(1, 20).Select(i => Text("Level" + i, missions.transform, "")).ToList();
        var reset = Window("ResetDialog", nav.transform).AddComponent<ResetDialog>();
        reset.fader = Obj("Fader", reset.transform).AddComponent<tk2dSprite>();
    }
}
