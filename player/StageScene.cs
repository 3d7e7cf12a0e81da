/*
 * Builds one stage scene from a level and section, both counted from 1. Build creates the car
 * prefabs, pools, camera, parallax, dashboard and controllers, then lays the ground, finish,
 * zombies and obstacles along the x axis, using the section length from GameData. It records the
 * object count first and calls Fill once everything is placed. It then moves the text fields that
 * Fill created into the result, pause and turbo tutorial windows. Helper methods below build the
 * car, zombies, pools and interface.
 */
using System.Linq;
using Spine.Unity;
using Spine.Unity.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

// One stage, lvl_L_S: the road from start to finish with the car, camera, dashboard, zombies and obstacles.
// Layers: 8 car, 9 ground, 10 zombies, 11 obstacles, 14 the gun (which meets zombies alone).
public static class StageScene
{
    public static void Build(int level, int section)
    {
        int first = EngineHost.Objects.Count;
        // Layer 14 is set to ignore every one of the 32 layers except 10, itself included.
        for (int layer = 0; layer < 32; layer++)
            if (layer != 10) Physics2D.IgnoreLayerCollision(14, layer);
        // GameData is called with zero-based indices, so lvl_2_3 reads (1, 2).
        float length = GameData.GetSectionDistance(level - 1, section - 1);

        var loader = Add<CarLoader>("CarLoader");
        // Four car prefabs, named car1 to car4 with ids 0 to 3, are handed to the loader.
        loader.car1 = Car(0);
        loader.car2 = Car(1);
        loader.car3 = Car(2);
        loader.car4 = Car(3);
        Pools();
        var follow = Add<CameraFollow>("CameraFollow");
        // Camera follow, parallax and, inside Interface, the UI controller all start disabled
        // here.
        follow.enabled = false;
        follow.gameCamera = Add<Camera>("camera");
        follow.gameCamera.orthographicSize = 10;
        follow.cameraOffset = new Vector3(5, 2, -10);
        follow.smoothSpeed = 0.15f;
        follow.cameraZoomSpeed = 0.5f;
        // The left wall is a trigger 40 tall at x 0 carrying an ObjectCollector; the follow
        // component keeps it together with the offset (-22, 0, 10).
        follow.leftWall = Trigger("leftWall", 0, 40);
        follow.leftWall.AddComponent<ObjectCollector>();
        follow.leftWallOffset = new Vector3(-22, 0, 10);
        Add<CameraShake>("CameraShake").mainCamera = follow.gameCamera;
        var parallax = Add<Parallax>("Parallax");
        parallax.enabled = false;
        parallax.layers = Many(3, i =>
        {
            // Three backgrounds at x -40, 0 and 40, each with a 40 by 20 sprite, so they sit side
            // by side with no gap.
            var background = Add<SpriteRenderer>("background" + i, parallax.transform, i * 40 - 40, 0);
            background.sprite = new Sprite("background") { size = new Vector2(40, 20) };
            return background.transform;
        });
        parallax.cameraTransform = follow.gameCamera.transform;
        parallax.parallaxSpeed = new Vector3(0.3f, 0.3f, 1);
        parallax.parallaxCameraOffset = 10;

        var ui = Interface();
        Add<LevelMusicController>("LevelMusicController");
        // The level text controller's resultGarageText is the same object as the result screen's
        // garage button label.
        Add<LevelTextController>("LevelTextController").resultGarageText = ui.resScrn_garageButtonText;
        var controller = Add<LevelController>("LevelController");
        controller.camerafollow = follow;
        controller.parallax = parallax;
        controller.levelUIController = ui;
        controller.startPosition = Obj("start").transform;
        // Start sits at the origin and finish at x = length, with a trigger 1000 tall at that
        // point.
        controller.finishPosition = Obj("finish", null, length, 0).transform;
        Trigger("finishLine", length, 1000).AddComponent<Finish>();
        // The ground box is centred at length/2 with width length + 200, so it overhangs both ends
        // by 100, and its top is at y -1. For example, a length of 300 spans -100 to 400.
        var ground = Obj("ground", null, length / 2, -1.5f, typeof(BoxCollider2D));
        ground.layer = 9;
        ground.GetComponent<BoxCollider2D>().size = new Vector2(length + 200, 1);

        // Zombies stand at fixed x positions from 45 to 185, whatever the section length; the two
        // built by Walker also get the walk events.
        Walker<SmallZombie>("smallZombie", 45).walkAnimation = "walk";
        var skinned = Walker<ZombieWithSkins>("zombieWithSkins", 60);
        skinned.animationName = "walk";
        Zombie<RunningZombie>("runningZombie", 95).animationName = "run";
        var big = Zombie<BigZombie>("bigZombie", 110);
        big.walkAnimation = "walk";
        big.runAnimation = "run";
        Zombie<BigZombieWithSkins>("bigZombieWithSkins", 145).animationName = "run2";
        Zombie<BossZombie>("bossZombie", 160).animationName = "walk";
        // The hanging zombie is placed at (185, 3), and its trigger sits at x 178, seven units
        // earlier, 20 tall.
        var hanging = Zombie<HangingZombie>("hangingZombie", 185, 3);
        Trigger("hangingZombieTrigger", 178, 20).AddComponent<HangingZombieTrigger>().hangingZombie = hanging;

        // The spawner trigger sits at x 60. Its three obstacles are children at local x 15, 16.2
        // and 19, which is world x 75, 76.2 and 79, and obstacleSRs lists their renderers in the
        // same order.
        var spawner = Trigger("obstacleSpawner", 60, 20).AddComponent<ObstacleSpawner>();
        spawner.obstacles = new[] { Obj("crate0", spawner.transform, 15, 0), Obj("crate1", spawner.transform, 16.2f, 0), Obj("wood0", spawner.transform, 19, 0) }
            .Select(o => o.transform).ToArray();
        spawner.obstacleSRs = spawner.obstacles.Select(o => o.gameObject.AddComponent<SpriteRenderer>()).ToArray();
        var barrel = Obj("barrel", null, 350, 0, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Explosion));
        barrel.layer = (int)ELayers.Obstacle;
        Add<Circular>("circular", null, 200, 5);
        Fill(first);
        // The text controller is looked up by type because its reference was not kept when it was
        // added.
        var texts = Object.FindObjectOfType<LevelTextController>();
        // Takes every resScrn_…Text field of LevelUIController by reflection, except the garage
        // button and ad reward texts, which stay on their buttons.
        Into(ui.resultScreenWindow, ui, typeof(LevelUIController).GetFields().Select(f => f.Name)
            .Where(n => n.StartsWith("resScrn_") && n.EndsWith("Text") && n != "resScrn_garageButtonText" && n != "resScrn_adRewardText").ToArray());
        Into(ui.resultScreenWindow, texts, "distanceText", "zombieHitsText", "averageSpeedText", "totalCoinsText", "adText");
        Into(ui.pauseWindow, texts, "pauseText", "resumeText", "restartText", "garageText");
        Into(ui.turboTutorialWindow, texts, "turboWindow1Text", "turboWindow2Text", "turboWindow3Text");
    }

    static GameObject Trigger(string name, float x, float height)
    {
        // The trigger is 1 wide with the given height, centred on (x, 0).
        var go = Obj(name, null, x, 0, typeof(BoxCollider2D));
        var collider = go.GetComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(1, height);
        return go;
    }

    static GameObject Car(int id)
    {
        // The car body is a 3 by 1 box with mass 10 on the car layer.
        var car = EngineHost.MakePrefab(Obj("car" + (id + 1), null, 0, 0, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CarController)));
        car.layer = (int)ELayers.Car;
        car.GetComponent<Rigidbody2D>().mass = 10;
        car.GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
        var controller = car.GetComponent<CarController>();
        controller.carID = id;
        // Two wheels at local x -1.2 and 1.2, y -0.6, each with radius 0.4 and on the car layer.
        // The collider, body and renderer arrays list them in the same order, and the body gets
        // two WheelJoint2D components.
        var wheels = Many(2, i => Obj("wheel" + i, car.transform, i * 2.4f - 1.2f, -0.6f, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(SpriteRenderer)));
        foreach (GameObject wheel in wheels)
        {
            wheel.layer = (int)ELayers.Car;
            wheel.GetComponent<CircleCollider2D>().radius = 0.4f;
        }
        controller.wheelColliders = wheels.Select(w => w.GetComponent<CircleCollider2D>()).ToArray();
        controller.wheelRigidbodies = wheels.Select(w => w.GetComponent<Rigidbody2D>()).ToArray();
        controller.wheelSRs = wheels.Select(w => w.GetComponent<SpriteRenderer>()).ToArray();
        controller.wheelJoint2Ds = Many(2, i => car.AddComponent<WheelJoint2D>());
        controller.wheelSprites = Sprites("wheel", 3);
        controller.wheelParticleSystems = Many(2, i => Add<ParticleSystem>("wheelParticles" + i, wheels[i].transform));
        controller.turbo = Inactive(Obj("turbo", car.transform).transform);
        controller.armors = Many(3, i => Inactive(Obj("armor" + i, car.transform).transform));
        // The gun sits at local (1, 0.5) on layer 14. Its 12 by 4 trigger with offset 6 covers 0
        // to 12 ahead of the gun and -2 to 2 vertically, and the gun starts inactive.
        controller.gun = Add<Gun>("gun", car.transform, 1, 0.5f);
        controller.gun.gameObject.layer = 14;
        controller.gun.gunTrigger = controller.gun.gameObject.AddComponent<BoxCollider2D>();
        controller.gun.gunTrigger.isTrigger = true;
        controller.gun.gunTrigger.size = new Vector2(12, 4);
        controller.gun.gunTrigger.offset = new Vector2(6, 0);
        Inactive(controller.gun);
        return car;
    }

    static T Zombie<T>(string name, float x, float y = 0) where T : Zombie
    {
        var go = Obj(name, null, x, y, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(MeshRenderer),
            typeof(SkeletonAnimation), typeof(SkeletonRagdoll2D), typeof(T));
        // Layer 10 is the only layer the gun's layer 14 still collides with. The zombie's
        // colliders array holds just its 1 by 2 box.
        go.layer = 10;
        go.GetComponent<BoxCollider2D>().size = new Vector2(1, 2);
        go.GetComponent<MeshRenderer>().size = new Vector2(1, 2);
        var zombie = go.GetComponent<T>();
        zombie.colliders = new Collider2D[] { go.GetComponent<BoxCollider2D>() };
        return zombie;
    }

    // A walker steps only between the walk animation's foot-down and foot-up events.
    static T Walker<T>(string name, float x) where T : Zombie
    {
        var zombie = Zombie<T>(name, x);
        // Each key is an animation name, a time and an event name; both keys are added to "walk",
        // at 0.1 and 0.6.
        var keys = zombie.GetComponent<SkeletonAnimation>().eventKeys;
        keys.Add(("walk", 0.1f, "nohadole"));
        keys.Add(("walk", 0.6f, "nohahore"));
        return zombie;
    }

    static void Pools()
    {
        var pooler = Add<LevelObjectPooler>("LevelObjectPooler");
        pooler.crateSprites = Sprites("crate", 12);
        // Twelve crate pools (crate0 to crate11, with matching sprites) and three wood plank
        // pools, each plank being a 0.3 by 2 box on the obstacle layer.
        pooler.crateOPs = Many(12, i => Pool("cratePool" + i, pooler.transform, Crate(i)));
        pooler.woodPlankOPs = Many(3, i =>
        {
            var plank = EngineHost.MakePrefab(Obj("woodPlank" + i, null, 0, 0, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer)));
            plank.layer = (int)ELayers.Obstacle;
            plank.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 2);
            return Pool("woodPool" + i, pooler.transform, plank);
        });
        // Level n uses crate ids 3(n-1) to 3(n-1)+2; for example, level 3 uses 6, 7 and 8.
        pooler.level1CrateNumbers = new[] { 0, 1, 2 };
        pooler.level2CrateNumbers = new[] { 3, 4, 5 };
        pooler.level3CrateNumbers = new[] { 6, 7, 8 };
        pooler.level4CrateNumbers = new[] { 9, 10, 11 };
    }

    static ObjectPooler Pool(string name, Transform parent, GameObject prefab)
    {
        var pool = Add<ObjectPooler>(name, parent);
        pool.pooledObject = prefab;
        // Each pool starts with two objects and may grow.
        pool.pooledAmount = 2;
        pool.canGrow = true;
        return pool;
    }

    static GameObject Crate(int id)
    {
        var crate = EngineHost.MakePrefab(Obj("crate" + id, null, 0, 0, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Obstacle)));
        crate.layer = (int)ELayers.Obstacle;
        var obstacle = crate.GetComponent<Obstacle>();
        obstacle.id = id;
        obstacle.obstacleParts = Many(3, i =>
        {
            // Three parts at local x -0.3, 0 and 0.3, each with a renderer, a body and a link back
            // to its obstacle, all starting inactive.
            var part = Add<ObstaclePart>("part" + i, crate.transform, i * 0.3f - 0.3f, 0);
            part.gameObject.AddComponent<SpriteRenderer>();
            part.gameObject.AddComponent<Rigidbody2D>();
            part.obstacle = obstacle;
            Inactive(part);
            return part;
        });
        return crate;
    }

    // The dashboard, pedals, warnings, result screen, pause and turbo tutorial windows.
    static LevelUIController Interface()
    {
        // The UI controller starts disabled, and every dashboard object is a child of its
        // transform.
        var ui = Add<LevelUIController>("LevelUIController");
        ui.enabled = false;
        Transform t = ui.transform;
        ui.distanceBar = Add<Image>("distanceBar", t, 0, 500);
        ui.distanceBar.rectTransform.sizeDelta = new Vector2(800, 20);
        ui.distanceBarTents = Many(3, i => Obj("tent" + i, ui.distanceBar.transform).GetComponent<RectTransform>());
        ui.fuelHandLeftRightAngle = new float[] { 90, -90 };
        ui.speedHandLeftRightAngle = new float[] { 120, -120 };
        ui.turboHandLeftRightAngle = new float[] { 90, -90 };
        // Warning texts sit at y 200, 140 and 80 and start inactive. Since Inactive returns the
        // GameObject, the text component is fetched back from it.
        ui.warningTexts = Many(3, i => Inactive(Add<TextMeshProUGUI>("warningText" + i, t, 0, 200 - i * 60)).GetComponent<TextMeshProUGUI>());
        ui.bulletCounterText = Add<TextMeshProUGUI>("bulletCounterText", Obj("bulletBar", t).transform);
        ui.bulletBar = ui.bulletCounterText.transform.parent.gameObject;
        // The turbo object is stored while its pedal is wired. Left and right both release through
        // TurnUp.
        Pedal(ui.turboButton = Obj("turbo", t), ui.TurboDown, ui.TurboUp);
        Pedal(Obj("gas", t), ui.GasDown, ui.GasUp);
        Pedal(Obj("left", t), ui.TurnLeft, ui.TurnUp);
        Pedal(Obj("right", t), ui.TurnRight, ui.TurnUp);
        Button("pauseButton", t, ui.CallPauseMenu);
        var fader = Add<Image>("fader", t);
        // The fader is opaque black, so Show prints no alpha for it.
        fader.color = Color.black;
        ui.fader = fader.rectTransform;

        ui.resultScreenWindow = Window("resultScreenWindow", t);
        var result = ui.resultScreenWindow.transform;
        ui.resultScreenSkipGO = Button("skipButton", result, ui.SkipResultScreenAnimation).gameObject;
        ui.resScrn_garageButton = Button("resultGarageButton", result, ui.BackToGarageFromResultScreen);
        ui.resScrn_garageButtonText = Add<TextMeshProUGUI>("resultGarageButtonText", ui.resScrn_garageButton.transform);
        // The result garage button and ad button both start non-interactable, with their label
        // colour or CanvasGroup at alpha 0.5.
        ui.resScrn_garageButton.interactable = false;
        ui.resScrn_garageButtonText.color = new Color(1, 1, 1, .5f);
        ui.resScrn_distanceBar = Add<Image>("resultDistanceBar", result);
        ui.resScrn_distanceBar.rectTransform.sizeDelta = new Vector2(600, 20);
        ui.resScrn_adGO = Obj("resultAd", result);
        ui.resScrn_adButton = Button("resultAdButton", ui.resScrn_adGO.transform, ui.OnAdsButtonClick);
        ui.resScrn_adButtonCG = ui.resScrn_adButton.gameObject.AddComponent<CanvasGroup>();
        ui.resScrn_adButton.interactable = false;
        ui.resScrn_adButtonCG.alpha = .5f;
        ui.resScrn_adRewardText = Add<TextMeshProUGUI>("resultAdRewardText", ui.resScrn_adButton.transform);
        ui.resScrn_coinAnimParent = Obj("coinAnimations", result).transform;
        // The coin image is made inactive before being passed to MakePrefab.
        ui.animationCoinGO = EngineHost.MakePrefab(Inactive(Add<Image>("coin")));
        ui.unityAds = Add<UnityAds>("UnityAds");
        ui.unityAds.levelUIController = ui;
        ui.neutralColor = Color.white;
        ui.negativeColor = Color.red;
        ui.positiveColor = Color.green;

        ui.pauseWindow = Window("pauseWindow", t);
        var pause = ui.pauseWindow.transform;
        Button("resumeButton", pause, ui.ContinuePlay);
        Button("restartButton", pause, ui.RestartGame);
        Button("garageButton", pause, ui.BackToGarage);
        ui.musicButtonBg = Button("musicButton", pause, ui.MusicButtonPressed).GetComponent<Image>();
        ui.soundButtonBg = Button("soundButton", pause, ui.SoundButtonPressed).GetComponent<Image>();
        ui.btnBgs = Sprites("buttonBg", 2);
        ui.musicOffIcon = Add<Image>("musicOffIcon", pause).gameObject;
        ui.soundOffIcon = Add<Image>("soundOffIcon", pause).gameObject;
        ui.turboTutorialWindow = Window("turboTutorialWindow", t);
        Button("tutorialCloseButton", ui.turboTutorialWindow, ui.CloseTutorialWindow);
        return ui;
    }

    static RectTransform Window(string name, Transform parent)
    {
        // Stage windows start inactive at y -1550, whereas the menu's windows use 900.
        var window = Add<Image>(name, parent, 0, -1550).rectTransform;
        Inactive(window);
        return window;
    }
}
