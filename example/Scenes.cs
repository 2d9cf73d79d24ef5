/*
 * Builds each scene in code. build pairs scene names with builder methods; each builder creates
 * objects with make or box and fills their components' fields by reflection through add and set,
 * as scene loading fills serialized fields. gameplay also creates the three mixer snapshots kept
 * in static fields. enemy reads those snapshots later, when Gamemanager's level prefabs are built,
 * so gameplay has to run before any level is made. Levels, pooled objects and the terrorist are
 * handed over as prefabs with factory lambdas, so their objects are only made when the factory
 * runs.
 */
using System;
using System.Linq;
using System.Reflection;
using SWS;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The build's scenes, built in code as the engine would load them: the objects, tags, components
/// and serialized values that the scripts look up. Art and sound are blank placeholders; prefabs
/// are recipes.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The order is the build index: Host.start(0) loads Splash, Gameplay is 1 and Main Menu 2.
    /// </summary>
    public static readonly (string, Action)[] build = { ("Splash", splash), ("Gameplay", gameplay), ("Main Menu", mainMenu) };

    #region Loading
    /// <summary>
    /// Sets serialized fields, private ones too, as the engine's loading of a scene does; a dotted
    /// name reaches into a nested settings object.
    /// </summary>
    public static T set<T>(T target, params (string name, object value)[] fields)
    {
        foreach ((string _name, object _value) in fields) {
            // The last dot splits the owner path from the field name. For
            // "_localCharacterControllerSettings._gravityMultiplier", the owner is the value of
            // _localCharacterControllerSettings and the field set is _gravityMultiplier. With no
            // dot, _dot is -1 and Substring(0) keeps the whole name.
            int _dot = _name.LastIndexOf('.');
            // The nested owner must already be non-null, since field calls GetType on it.
            object _owner = _dot < 0 ? target : get(target, _name.Substring(0, _dot));
            field(_owner, _name.Substring(_dot + 1)).SetValue(_owner, _value);
        }
        return target;
    }

    public static object get(object target, string path)
    {
        // Each dotted step reads that field's value out of the previous step's value.
        foreach (string _name in path.Split('.')) target = field(target, _name).GetValue(target);
        return target;
    }

    static FieldInfo field(object owner, string name)
    {
        // Only instance fields, public or not; a private field declared in a base class is not
        // found through the derived type. A misspelt name throws MissingFieldException while the
        // scene is built.
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new MissingFieldException(owner.GetType().Name, name);
    }

    /// <summary>
    /// Returns the new component, so a call can sit inside another component's field list, as the
    /// Button and Image fields of the main menu do.
    /// </summary>
    static T add<T>(GameObject owner, params (string, object)[] fields) where T : Component, new()
    {
        return set(owner.AddComponent<T>(), fields);
    }

    static GameObject make(string name, Vector3 position, Transform parent = null, string tag = "Untagged", bool active = true)
    {
        // The parent is set before the position, so position is a world position even for
        // children. Activation comes last, after both.
        GameObject _object = new GameObject(name) { tag = tag };
        _object.transform.parent = parent;
        _object.transform.position = position;
        _object.SetActive(active);
        return _object;
    }

    /// <summary>
    /// A collider object: make plus a BoxCollider of the given size.
    /// </summary>
    static GameObject box(string name, Vector3 position, Vector3 size, Transform parent = null, string tag = "Untagged")
    {
        GameObject _object = make(name, position, parent, tag);
        add<BoxCollider>(_object, ("size", size));
        return _object;
    }

    static AudioClip clip(string name) => new AudioClip { name = name };
    /// <summary>
    /// Created by gameplay and read by enemy. An enemy built before gameplay has run would get
    /// null, the static default.
    /// </summary>
    static AudioMixerSnapshot _normal, _paused, _slowMotion;
    #endregion

    #region Splash
    /// <summary>
    /// One object with an AudioSource and a Splash script whose delay is 5 seconds.
    /// </summary>
    static void splash()
    {
        GameObject _splash = make("Splash", Vector3.zero);
        add<AudioSource>(_splash);
        add<Splash>(_splash, ("_levelLoadDelay", 5f));
    }
    #endregion

    #region Main_Menu
    /// <summary>
    /// The main page starts shown; scene selection, gun selection, loading, the quit dialog and the
    /// three level panels start hidden.
    /// </summary>
    static void mainMenu()
    {
        GameObject _menu = make("Menu", Vector3.zero);
        GameObject _mainPage = make("MainPage", Vector3.zero, _menu.transform);
        GameObject _sceneSelection = make("SceneSelection", Vector3.zero, _menu.transform, active: false);
        // Three panels of ten locked buttons. band is the panel's index, so the third button of
        // the second panel is Level13 (1 * 10 + 3).
        GameObject[] _levelPanels = new[] { "Levels1-10", "Levels11-20", "Levels21-30" }.Select((name, band) => {
            GameObject _panel = make(name, Vector3.zero, _menu.transform, active: false);
            for (int i = 1; i <= 10; i++) add<Button>(make("Level" + (band * 10 + i), Vector3.zero, _panel.transform), ("interactable", false));
            return _panel;
        }).ToArray();
        // _soundIcons holds Sound Off at index 0 and Sound On at 1; Levelselect gets the panels in
        // the order 1-10, 11-20, 21-30.
        add<MainMenuManager>(_menu,
            ("_clickClip", clip("Click")),
            ("_soundIcons", new[] { new Sprite { name = "Sound Off" }, new Sprite { name = "Sound On" } }),
            ("_soundButton", add<Image>(make("SoundButton", Vector3.zero, _mainPage.transform))),
            ("_sceneSelection", _sceneSelection),
            ("_gunSelection", make("GunSelection", Vector3.zero, _menu.transform, active: false)),
            ("_cityScene", add<Button>(make("City", Vector3.zero, _sceneSelection.transform))),
            ("_shipScene", add<Button>(make("Ship", Vector3.zero, _sceneSelection.transform))),
            ("_loading", make("Loading", Vector3.zero, _menu.transform, active: false)),
            ("_quitDialog", make("QuitDialog", Vector3.zero, _menu.transform, active: false)),
            ("Levelselect", _levelPanels),
            ("mainmenu", _mainPage));
    }
    #endregion

    #region Gameplay
    static void gameplay()
    {
        // Made fresh on each gameplay load and shared through the static fields with every enemy's
        // kill view.
        _normal = new AudioMixerSnapshot { name = "Normal" };
        _paused = new AudioMixerSnapshot { name = "Paused" };
        _slowMotion = new AudioMixerSnapshot { name = "Slow Motion" };
        add<Hashes>(make("Hashes", Vector3.zero));
        // One unit thick with its centre at -0.5, so its top is at y 0.
        box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f));

        // Centre at y 1 with a capsule of height 2, so the feet rest on the floor's top at y 0.
        GameObject _player = make("Player", new Vector3(0f, 1f, 0f), tag: "Player");
        add<Rigidbody>(_player);
        add<CapsuleCollider>(_player, ("radius", 0.4f), ("height", 2f));
        // Dotted names reach into the controller's nested settings object.
        add<FPSController>(_player, ("_walkSpeed", 3f), ("_runSpeed", 6f), ("_strafeSpeed", 3f), ("_jumpSpeed", 5f), ("_walking", true),
            ("_localCharacterControllerSettings._gravityMultiplier", 2f),
            ("_localCharacterControllerSettings._zeroFrictionMaterial", new PhysicMaterial { name = "Zero Friction" }),
            ("_localCharacterControllerSettings._highFrictionMaterial", new PhysicMaterial { name = "High Friction" }));
        add<PlayerHealth>(_player);
        add<Player_Camera_Control>(_player, ("_lookSensitivity", 90f), ("_scopeSensitivity", 30f), ("_verticalLimit", 60f));
        GameObject _camera = make("Main Camera", new Vector3(0f, 1.6f, 0f), _player.transform, "MainCamera");
        // 58 degrees, the same as the sniper scope's normal field of view set in gun.
        add<Camera>(_camera, ("fieldOfView", 58f));
        // A culling mask of 1 << 8 draws only layer 8, the layer gun puts each weapon on.
        add<Camera>(make("Weapon Camera", new Vector3(0f, 1.6f, 0f), _camera.transform, "Weapon Camera"), ("cullingMask", 1 << 8));
        make("Muzzle Point", new Vector3(0f, 1.6f, 0.6f), _camera.transform, "Muzzle Point");
        GameObject _bob = make("Gun Bob", new Vector3(0.2f, 1.3f, 0.4f), _camera.transform);
        add<GunLocalBob>(_bob, ("_bobSpeedIdle", 0.02f), ("_bobSpeedWalking", 0.1f), ("_bobSpeedRunning", 0.2f), ("_bobSpeedJumping", 0.05f),
            ("_bobSmoothing", 5f), ("_bobJumpSmoothing", 5f));
        // Guns start inactive at the bob's position, as its children.
        GameObject[] _guns = new[] { "Handgun", "Rifle", "Sniper" }.Select(name => make(name, _bob.transform.position, _bob.transform, active: false)).ToArray();
        // Clip size and reserve: 12 and 36 for the handgun, 30 and 90 for the rifle, 5 and 20 for
        // the sniper. Only the sniper preloads.
        gun(_guns, 0, GunController.Weapon_Type.Gun, GunController.Shooting_Mode.Single, GunController.Loading_Mode.PostLoad, 12, 36);
        gun(_guns, 1, GunController.Weapon_Type.Rifle, GunController.Shooting_Mode.Auto, GunController.Loading_Mode.PostLoad, 30, 90);
        gun(_guns, 2, GunController.Weapon_Type.Sniper, GunController.Shooting_Mode.Single, GunController.Loading_Mode.Preload, 5, 20);

        add<Text>(make("Ammo Count", Vector3.zero, tag: "Ammo Count"));
        add<Text>(make("Kill", Vector3.zero, tag: "Kill"));
        // The scope starts fully transparent (alpha 0) and the cross hair opaque (alpha 1).
        add<GUITexture>(make("Sniper Scope", Vector3.zero, tag: "Sniper Scope"), ("color", new Color(1f, 1f, 1f, 0f)));
        add<GUITexture>(make("Cross Hair", Vector3.zero, tag: "Cross Hair"), ("color", new Color(1f, 1f, 1f, 1f)));

        // Pools.Start copies 30 bullets, 10 decals and 5 of each hit effect. A layer mask of -1
        // has every bit set, so bullets test all layers.
        add<Pools>(make("Pool", Vector3.zero, tag: "Pool"),
            ("_bulletPrefab", pooled("Bullet", o => add<Bullet>(o, ("_bulletLifeInterval", 2f), ("_bulletSpeed", 100f), ("_bulletDemage", 5f), ("_localLayerMask", (LayerMask)(-1))))),
            ("_bulletCount", 30),
            ("_decalPrefab", pooled("Decal", o => add<BulletDecals>(o, ("_decalLifeInterval", 5f)))),
            ("_decalCount", 10),
            ("_wallEffectPrefab", pooled("Wall Effect", o => add<ParticleSystem>(o))),
            ("_metalEffectPrefab", pooled("Metal Effect", o => add<ParticleSystem>(o))),
            ("_bloodEffectPrefab", pooled("Blood Effect", o => add<ParticleSystem>(o))),
            ("_effectCount", 5));

        GameObject _manager = make("Gamemanager", Vector3.zero, tag: "Gamemanager");
        GameObject _dialogs = make("Dialogs", Vector3.zero, _manager.transform, active: false);
        GameObject _win = make("WinDialog", Vector3.zero, _dialogs.transform, active: false);
        // Thirty level prefabs, Level 1 to Level 30, each building level(n) with its own n.
        // _playerHealth holds thirty entries of 100 - 3i: 100, 97, and so on down to 13 for the
        // last.
        add<Gamemanager>(_manager,
            ("_levels", Enumerable.Range(1, 30).Select(n => GameObject.Prefab("Level " + n, () => level(n))).ToArray()),
            ("_dialogsContainer", _dialogs),
            ("_winDialog", _win),
            ("_loseDialog", make("LoseDialog", Vector3.zero, _dialogs.transform, active: false)),
            ("_pauseDialog", make("PauseDialog", Vector3.zero, _dialogs.transform, active: false)),
            ("_nextButton", make("NextButton", Vector3.zero, _win.transform)),
            ("_resume", _normal),
            ("_pause", _paused),
            ("_buttonClick", clip("Button Click")),
            ("_loading", make("Loading", Vector3.zero, _manager.transform, active: false)),
            ("_quitDialog", make("QuitDialog", Vector3.zero, _manager.transform, active: false)),
            ("_playerPosition", new[] { new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, -2f), new Vector3(0f, 1f, -4f) }),
            ("_weaponContainer", _guns),
            ("_playerHealth", Enumerable.Range(0, 30).Select(i => 100f - 3f * i).ToArray()));
    }

    /// <summary>
    /// One gun of the ring: each takes the next one out after itself.
    /// </summary>
    static void gun(GameObject[] guns, int index, GunController.Weapon_Type type, GunController.Shooting_Mode mode, GunController.Loading_Mode loading, int clipSize, int reserve)
    {
        GameObject _gun = guns[index];
        // Layer 8 is the one the weapon camera draws.
        _gun.layer = 8;
        Animation _animation = add<Animation>(_gun);
        // Clip lengths are in seconds; the same four names fill _animationList below.
        _animation.AddClip("shoot", 0.2f);
        _animation.AddClip("reload", 1f);
        _animation.AddClip("in", 0.5f);
        _animation.AddClip("out", 0.5f);
        // _nextGun wraps with (index + 1) % 3, so the sniper (2) leads back to the handgun (0).
        // The aiming position shifts the default local position by (-0.2, 0.1, 0); with nothing
        // rotated, this cancels the bob's 0.2 x offset from the camera and centres the gun. The
        // scope zooms from 58 to 15 degrees, and a target mask of 0 selects no layer.
        add<GunController>(_gun, ("_gunType", type), ("_gunMode", mode), ("_loadingMode", loading), ("_weaponNum", index),
            ("_currentGun", _gun), ("_nextGun", guns[(index + 1) % guns.Length]),
            ("_preloadTime", 0.5f), ("_gunEnableTime", 0.5f), ("_gunDisableTime", 0.5f),
            ("_autoGunProperties._shootingInterval", 1f), ("_autoGunProperties._increment", 10f),
            ("_localAnimationProperties._animationList", new[] { "shoot", "reload", "in", "out" }),
            ("_localAnimationProperties._animationSpeed", 1f),
            ("_localShootingClips._shootingClip", clip("Shot")), ("_localShootingClips._reloadingClip", clip("Reload")),
            ("_localShootingClips._weaponChangeClip", clip("Weapon Change")), ("_localShootingClips._aimingMode", clip("Aim")),
            ("_localShootingClips._emptyGun", clip("Empty Gun")),
            ("_localAimingProperties._defaultPosition", _gun.transform.localPosition),
            ("_localAimingProperties._aimingPosition", _gun.transform.localPosition + new Vector3(-0.2f, 0.1f, 0f)),
            ("_localAimingProperties._aimInSmoothing", 10f), ("_localAimingProperties._aimOutSmoothing", 10f),
            ("_localShootingFx._shootingSystem", add<ParticleSystem>(make("Muzzle Flash", _gun.transform.position, _gun.transform))),
            ("_localShootingFx._physicalLight", make("Muzzle Light", _gun.transform.position, _gun.transform, active: false)),
            ("_localShootingProperties._ammoCount", reserve), ("_localShootingProperties._ammoPerClip", clipSize),
            ("_localShootingProperties._currentClipCount", clipSize), ("_localShootingProperties._localLayerMask", (LayerMask)(-1)),
            ("_localSniperScopeProperties._textureFadeInAmmount", 1f), ("_localSniperScopeProperties._textureFadeOutAmmount", 0f),
            ("_localSniperScopeProperties._textureTransitionSpeed", 10f), ("_localSniperScopeProperties._textureTransitionOutSpeed", 10f),
            ("_localSniperScopeProperties._zoomInSmoothing", 10f), ("_localSniperScopeProperties._fieldOfViewNormal", 58f),
            ("_localSniperScopeProperties._zoomFieldOfView", 15f), ("_localSniperScopeProperties._targetLayerMask", (LayerMask)0),
            ("_localSniperScopeProperties._gunHiddingDistance", 30f), ("_localSniperScopeProperties._gunVisibilityDistance", 40f));
    }

    /// <summary>
    /// A prefab for the pool, inactive until it is handed out.
    /// </summary>
    static GameObject pooled(string name, Action<GameObject> components)
    {
        // The factory makes the object inactive before adding its components, so their OnEnable,
        // which launches a Bullet, waits until the pool activates a copy.
        return GameObject.Prefab(name, () => {
            GameObject _object = make(name, Vector3.zero, active: false);
            components(_object);
            return _object;
        });
    }
    #endregion

    #region Level
    /// <summary>
    /// Level <paramref name="number"/>: the kill target and the enemies allowed in the scene grow
    /// with it.
    /// </summary>
    static GameObject level(int number)
    {
        // Each level has one static enemy, one patroller and a Central Mind holding three spawn
        // paths and a terrorist prefab.
        GameObject _level = make("Level " + number, Vector3.zero);
        GameObject _mind = make("Central Mind", Vector3.zero, _level.transform, "Central Mind");
        enemy("Enemy", new Vector3(0f, 1f, 12f), false, Enemy.Enemy_Type.Static, _mind.transform);
        GameObject _patroller = enemy("Patroller", new Vector3(10f, 1f, 6f), false, Enemy.Enemy_Type.Dynamic, _mind.transform);
        splineMove _patrol = _patroller.GetComponent<splineMove>();
        // The patroller follows waypoints at (10,1,0) and (10,1,-6), and each of its splineMove
        // events calls putEnemyToRest on its Enemy.
        _patrol.SetPath(path("Patrol Path", _level.transform, new Vector3(10f, 1f, 0f), new Vector3(10f, 1f, -6f)));
        foreach (var _event in _patrol.events) _event.AddListener(_patroller.GetComponent<Enemy>().putEnemyToRest);
        add<AudioSource>(_mind);
        // The kill target is number + 1: 2 on level 1, 31 on level 30. The in-scene cap uses
        // integer division: 3 for levels 1-9, 4 for 10-19, 5 for 20-29 and 6 for 30. Spawn paths
        // run from z 24 to z 14 at x -4, 4 and 8.
        add<CentralMind>(_mind,
            ("_enemiesToKill", number + 1),
            ("_maximumInSceneEnemiesCount", 3 + number / 10),
            ("_gameOverInterval", 2f),
            ("_gameStartEnemyClips", new[] { clip("Enemy Taunt") }),
            ("_enemySighted", clip("Enemy Sighted")),
            ("_localSpawnPaths", new[] { -4f, 4f, 8f }.Select((x, i) => path("Path " + (i + 1), _level.transform,
                new Vector3(x, 1f, 24f), new Vector3(x, 1f, 18f), new Vector3(x, 1f, 14f))).ToArray()),
            ("_terroristGameObject", GameObject.Prefab("Terrorist", () => enemy("Terrorist", Vector3.zero, true, Enemy.Enemy_Type.Dynamic, null))),
            ("_shootingMinWayPointRange", 1),
            ("_shootingMaxWayPointRange", 3),
            ("_instantiationPoint", make("Spawn Point", new Vector3(0f, 1f, 30f), _level.transform).transform));
        box("Wall", new Vector3(-10f, 1.5f, 0f), new Vector3(1f, 3f, 8f), _level.transform, "Wall");
        box("Metal", new Vector3(0f, 1.5f, -10f), new Vector3(4f, 3f, 1f), _level.transform, "Metal");
        foreach (Vector3 _spot in new[] { new Vector3(2f, 1f, 2f), new Vector3(-2f, 1f, 2f), new Vector3(0f, 3f, 2f) }) {
            make("Hit Location", _spot, _level.transform, "Hit Locations");
        }
        return _level;
    }

    /// <summary>
    /// Waypoints become children named Waypoint 0, 1 and onward, in the given order.
    /// </summary>
    static PathManager path(string name, Transform parent, params Vector3[] waypoints)
    {
        GameObject _path = make(name, Vector3.zero, parent);
        return add<PathManager>(_path, ("waypoints", waypoints.Select((w, i) => make("Waypoint " + i, w, _path.transform).transform).ToArray()));
    }

    /// <summary>
    /// An enemy facing away from the player, with its ragdoll and kill view waiting inside it.
    /// </summary>
    static GameObject enemy(string name, Vector3 position, bool dynamicTerrorist, Enemy.Enemy_Type type, Transform parent)
    {
        // A 1 by 2 by 1 box tagged Enemy, made under parent, or at the root when parent is null,
        // as for the terrorist prefab.
        GameObject _enemy = box(name, position, new Vector3(1f, 2f, 1f), parent, "Enemy");
        add<AudioSource>(_enemy);
        add<splineMove>(_enemy, ("speed", 4f));
        // Idle lasts 1 s and Single 0.5 s, Burst 1 s, each then going to Alert. ShootingDecision's
        // options are exactly the names of the Single and Burst states.
        add<Animator>(_enemy, ("states", new[] {
            new AnimatorState { name = "Patrol" },
            new AnimatorState { name = "Idle", length = 1f, next = "Alert", behaviours = new StateMachineBehaviour[] {
                new CharacterToRest(), set(new AnimatorWaypointController(), ("_patrolInterval", 3f)) } },
            new AnimatorState { name = "Alert", behaviours = new[] { set(new SetLocalRotation(), ("_rotationalSmoothing", 5f)) } },
            new AnimatorState { name = "Shoot", behaviours = new[] { set(new ShootingDecision(), ("_shootingOptions", new[] { "Single", "Burst" })) } },
            new AnimatorState { name = "Single", length = 0.5f, next = "Alert", behaviours = new[] { shootingFx(false, 0f) } },
            new AnimatorState { name = "Burst", length = 1f, next = "Alert", behaviours = new[] { shootingFx(true, 0.2f) } } }));
        // The ragdoll starts inactive, carrying the kill view 1 up and 2 back from the enemy.
        GameObject _ragdoll = make("Ragdoll", position, _enemy.transform, active: false);
        add<DummyCamera>(make("Kill View", position + new Vector3(0f, 1f, -2f), _ragdoll.transform),
            ("_dActivationTime", 0.4f), ("_slowTime", 0.25f), ("_slowMotion", _slowMotion), ("_normal", _normal));
        // Muzzle, shooting light and bullet spawn point share the offset 0.5 up and 0.4 forward
        // from the enemy.
        add<Enemy>(_enemy,
            ("_dynamicTerrorist", dynamicTerrorist),
            ("_enemyMaxHealth", 100f),
            ("_healthDecreaseFactor", new[] { 50f, 34f, 100f }),
            ("_localEnemyType", type),
            ("_localBloodProjector", make("Blood Projector", position, _enemy.transform, active: false)),
            ("_shootingInterval", 1.5f),
            ("_shootImpactFactor", 5f),
            ("_shootingLight", make("Shooting Light", position + new Vector3(0f, 0.5f, 0.4f), _enemy.transform, active: false)),
            ("_localParticleSystem", add<ParticleSystem>(make("Muzzle", position + new Vector3(0f, 0.5f, 0.4f), _enemy.transform))),
            ("_bulletSpawnPoint", make("Bullet Spawn Point", position + new Vector3(0f, 0.5f, 0.4f), _enemy.transform).transform),
            ("_bulletHitPositions", new Transform[3]),
            ("_fireAssistanceclip", clip("Fire Assistance")),
            ("_doll._ragRigidBody", add<Rigidbody>(_ragdoll)),
            ("_doll._ragDollReference", _ragdoll));
        return _enemy;
    }

    static ShootingFX_Control shootingFx(bool repeating, float interval)
    {
        // A single shot gets interval 0 and no repetition; a burst repeats every 0.2 s.
        return set(new ShootingFX_Control(), ("_localAudioClip", clip("Enemy Shot")), ("_awakeningTime", 0.1f), ("_repetitionInterval", interval), ("_repetitionStatus", repeating));
    }
    #endregion
}
