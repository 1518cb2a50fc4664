/*
 * Builds the two scenes in code and registers them with Engine by index: 0 is the main menu and 1
 * is the game. Each builder creates named GameObjects through small helpers, adds components and
 * fills their fields, the public ones directly and the others by name through Engine.SetField. The
 * game builder runs in a fixed order: physics layers, the control hub, the ship with its levers,
 * deposits, weak points, modules, airlock and location volumes, then sound and effects, the
 * player, the HUD, space objects and the enemy spawner. Later steps reuse objects made earlier,
 * above all the ship transform shipT and the inactive Prefabs container.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

// The host's part: scenes 0 (main menu) and 1 (the game) built in code, as their scene files would hold them.
public static class Scenes
{
    /// <summary>
    /// Host.Start calls this before Engine.Load, so both builders are in the table by the time a
    /// scene index is loaded.
    /// </summary>
    public static void Register()
    {
        Engine.scenes[0] = MainMenu;
        Engine.scenes[1] = Game;
    }

    /// <summary>
    /// The parent is set before the local position and scale, so both are taken relative to it;
    /// with no parent they are world values. Scale is uniform, so a scale of 0.8 gives (0.8, 0.8,
    /// 0.8).
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, float scale = 1)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        g.transform.localScale = Vector3.one * scale;
        return g;
    }

    /// <summary>
    /// Size is in the object's local units, so the box on a scaled object grows with it; a trigger
    /// box reports overlaps without blocking.
    /// </summary>
    static BoxCollider Box(GameObject g, float x, float y, float z, bool trigger = false)
    {
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Makes a new child object with the given name and returns the TMP text component of type T
    /// added to it.
    /// </summary>
    static T Text<T>(string name, Transform parent) where T : TMP_Text, new() => Obj(name, parent).AddComponent<T>();
    /// <summary>
    /// Only the name is set, so the clip carries no audio data.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };
    /// <summary>
    /// Used for fields that cannot be assigned from here; the field name is a string, so it has to
    /// match the script's field exactly.
    /// </summary>
    static void Set(object target, string field, object value) => Engine.SetField(target, field, value);

    /// <summary>
    /// The RectTransform is added to the same object and stored on the bar.
    /// </summary>
    static S_UI_Bar Bar(string name, Transform parent)
    {
        GameObject g = Obj(name, parent);
        S_UI_Bar bar = g.AddComponent<S_UI_Bar>();
        bar.rectTransform = g.AddComponent<RectTransform>();
        return bar;
    }

    static void MainMenu()
    {
        GameObject camera = Obj("Main Camera", null, 0, 2, -10);
        // It gets the MainCamera tag, the same tag the game scene gives the player's camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        S_MainMenu menu = Obj("MainMenu").AddComponent<S_MainMenu>();
        GameObject canvas = Obj("Canvas");
        // State reads this group's alpha as the menu's blackout value.
        menu.blackoutCanvasGroup = Obj("Blackout", canvas.transform).AddComponent<CanvasGroup>();
        menu.cameraTransform = camera.transform;
        menu.cameraPositions = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Places three points at x = -20, 0 and 20, all at height 3 and z = -15.
            Transform point = Obj("CameraPosition_" + i, null, 20 * i - 20, 3, -15).transform;
            // Setting each forward to minus its own position aims it at the world origin: the
            // point at (-20, 3, -15) looks along (20, -3, 15).
            point.forward = -point.position;
            menu.cameraPositions[i] = point;
        }
    }

    static void Game()
    {
        // A fixed seed, so any use of UnityEngine.Random in this scene repeats from run to run.
        UnityEngine.Random.InitState(1);
        int playerLayer = LayerMask.NameToLayer("Player"), enemyLayer = LayerMask.NameToLayer("Enemy");
        int detectorLayer = LayerMask.NameToLayer("CollideWithPlayer");
        // Loops over all 32 layers: the CollideWithPlayer layer ignores every layer but Player,
        // itself included, so objects on it collide only with the player.
        for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(detectorLayer, layer, layer != playerLayer);

        // Made first; its Awake publishes S_GeneralControl.instance, which many scripts read.
        S_GeneralControl general = Obj("GeneralControl").AddComponent<S_GeneralControl>();
        GameObject prefabs = Obj("Prefabs");
        // Inactive, so every template placed under it stays out of play; Host's voidmite count
        // also skips them because it checks activeInHierarchy.
        prefabs.SetActive(false);

        // The ship: S_PlayerShip follows playerShip; the floor's top is the ship's floor plane (y = 0)
        GameObject followed = Obj("PlayerShip");
        S_ShipController shipController = Obj("ShipController").AddComponent<S_ShipController>();
        general.s_ShipController = shipController;
        shipController.playerShip = followed;
        // A child of the followed object, so it moves and turns with it; S_ShipController switches
        // it on only in ship mode.
        GameObject shipCamera = Obj("ShipCamera", followed.transform, 0, 3, 6);
        shipCamera.AddComponent<Camera>();
        shipController.shipCamera = shipCamera;

        // The ship's parts hang under this separate object, shipT, not under the followed object.
        S_PlayerShip ship = Obj("PlayerShip_Systems").AddComponent<S_PlayerShip>();
        Transform shipT = ship.transform;
        shipController.playerShipModel = Obj("PlayerShip_Model", shipT);
        shipController.centerOfTheShip = Obj("PlayerShip_Center", shipT, 0, 1, 0).transform;
        // The centre at y = -0.5 and the height of 1 put the top at y = 0; along z the 28-unit box
        // runs from -20 to 8.
        Box(Obj("PlayerShip_Floor", shipT, 0, -0.5f, -6), 10, 1, 28);

        // Interactables around the respawn origin, in reach from it
        S_Interactables_BasicLever Lever(string name, S_Interactables_BasicLever.LeverType type, bool on, float x, float z)
        {
            // Each lever root is a 0.3-unit trigger cube placed 1.2 units up in ship space.
            GameObject root = Obj(name + "_Root", shipT, x, 1.2f, z);
            Box(root, 0.3f, 0.3f, 0.3f, true);
            S_Interactables_BasicLever lever = root.AddComponent<S_Interactables_BasicLever>();
            lever.myLeverType = type;
            lever.leverInitialState = on;
            // Nested as the root, then an object with the lever's own name, then a Highlight that
            // starts inactive.
            Obj("Highlight", Obj(name, root.transform).transform).SetActive(false);
            return lever;
        }
        S_Interactables_ResourceDeposit Deposit(string name, S_Interactables_ResourceDeposit.ResourceType type, float x, float z)
        {
            GameObject g = Obj(name, shipT, x, 1.2f, z);
            Box(g, 0.3f, 0.3f, 0.3f, true);
            S_Interactables_ResourceDeposit deposit = g.AddComponent<S_Interactables_ResourceDeposit>();
            deposit.myType = type;
            return deposit;
        }
        S_PlayerShipWeakPoint WeakPoint(string name, S_PlayerShipWeakPoint.WeakPointType type, float x, float y, float z)
        {
            GameObject g = Obj(name, shipT, x, y, z);
            // Weak points are tagged and get a solid box, unlike the trigger boxes of levers and
            // deposits; their Highlight child starts active.
            g.tag = "WeakPoint";
            Box(g, 0.4f, 0.4f, 0.4f);
            S_PlayerShipWeakPoint weakPoint = g.AddComponent<S_PlayerShipWeakPoint>();
            weakPoint.myWeakPointType = type;
            weakPoint.highlightObject = Obj("Highlight", g.transform);
            return weakPoint;
        }

        // Only the generator lever starts on. The levers and deposits at (±1.1, 0) and (±0.78,
        // ±0.78) all sit about 1.1 units from the ship origin, where the respawn point is:
        // sqrt(0.78² + 0.78²) ≈ 1.10. The two airlock levers further aft are outside that ring.
        S_Interactables_BasicLever generatorLever = Lever("PlayerShip_Lever_Generator", S_Interactables_BasicLever.LeverType.Generator, true, 1.1f, 0);
        S_Interactables_BasicLever detectorLever = Lever("PlayerShip_Lever_Detector", S_Interactables_BasicLever.LeverType.Detector, false, -1.1f, 0);
        S_Interactables_BasicLever thrusterLever = Lever("PlayerShip_Lever_Thruster", S_Interactables_BasicLever.LeverType.Thruster, false, 0.78f, 0.78f);
        S_Interactables_BasicLever insideLever = Lever("PlayerShip_Lever_VoidChamberInsideShip", S_Interactables_BasicLever.LeverType.VoidChamber_InsideShip, false, 1.3f, -3.2f);
        S_Interactables_BasicLever outsideLever = Lever("PlayerShip_Lever_VoidChamberGoOutside", S_Interactables_BasicLever.LeverType.VoidChamber_OutsideShip, false, 1.3f, -6.2f);
        Deposit("PlayerShip_OilStation_Deposit", S_Interactables_ResourceDeposit.ResourceType.Oil, -0.78f, 0.78f);
        Deposit("PlayerShip_OilStation_DrinkingPoint", S_Interactables_ResourceDeposit.ResourceType.OilDrinking, -0.78f, -0.78f);
        Deposit("PlayerShip_Generator_EnergyDeposit", S_Interactables_ResourceDeposit.ResourceType.Energy, 0.78f, -0.78f);
        // The order matters: index 0 is the detector's weak point, which the detector takes below.
        ship.weakPointTargets = new System.Collections.Generic.List<Transform>
        {
            WeakPoint("PlayerShip_WeakPoint_Detector", S_PlayerShipWeakPoint.WeakPointType.Detector, 1.1f, 0.6f, 0).transform,
            WeakPoint("PlayerShip_WeakPoint_Generator", S_PlayerShipWeakPoint.WeakPointType.Generator, 5.5f, 1, 2).transform,
            WeakPoint("PlayerShip_WeakPoint_Thruster", S_PlayerShipWeakPoint.WeakPointType.Thruster, -5.5f, 1, 2).transform,
        };

        // The modules
        S_PlayerShip_Modules_Detector detector = Obj("PlayerShip_Detector", shipT, -3, 0, 3).AddComponent<S_PlayerShip_Modules_Detector>();
        ship.detector = detector;
        detector.moduleLever = detectorLever;
        // Index 0 of weakPointTargets, the detector weak point at (1.1, 0.6, 0).
        detector.weakPointTransform = ship.weakPointTargets[0];
        Obj("PlayerShip_Detector_DishAntenna", detector.transform, 0, 3, 0);
        detector.screenCanvas = Obj("Detector_Screens", detector.transform);
        detector.canvasEnemyDetection = Obj("Detector_EnemyDetection", detector.screenCanvas.transform);
        detector.canvasResourcesDetection = Obj("Detector_ResourcesDetection", detector.screenCanvas.transform);
        detector.statusBar = Bar("Detector_StatusBar", detector.screenCanvas.transform);
        // textComponent is set by name, and the text object is a sibling under the same screen
        // canvas.
        Set(Obj("Detector_RandomText", detector.screenCanvas.transform).AddComponent<S_UIUtils_RandomTextGenerator>(), "textComponent",
            Text<TextMeshProUGUI>("Detector_RandomTextScreen", detector.screenCanvas.transform));

        S_PlayerShip_Modules_ElectricGenerator generator = Obj("PlayerShip_Generator", shipT, 3, 0, 3).AddComponent<S_PlayerShip_Modules_ElectricGenerator>();
        ship.electricGenerator = generator;
        generator.moduleLever = generatorLever;
        S_PlayerShip_Modules_Thrusters thrusters = Obj("PlayerShip_Thrusters", shipT, 0, 0, -3).AddComponent<S_PlayerShip_Modules_Thrusters>();
        ship.thrusters = thrusters;
        thrusters.moduleLever = thrusterLever;
        ship.mainframe = Obj("PlayerShip_Mainframe", shipT, 3, 0, 6).AddComponent<S_PlayerShip_Modules_Mainframe>();
        ship.rechargeStation = Obj("PlayerShip_RechargeStation", shipT).AddComponent<S_PlayerShip_Modules_RechargeStation>();
        // The respawn point is the recharge station's own origin, which is the ship origin because
        // the station has no offset.
        ship.rechargeStation.respawnOriginTransform = Obj("PlayerShip_RespawnOrigin", ship.rechargeStation.transform).transform;

        S_PlayerShip_Modules_OilStation oilStation = Obj("PlayerShip_OilStation", shipT, -2, 0, 0).AddComponent<S_PlayerShip_Modules_OilStation>();
        ship.oilStation = oilStation;
        oilStation.oilStationTransform = Obj("PlayerShip_OilStation_Machine", oilStation.transform).transform;
        Obj("PlayerShip_OilStation_ChargeNeedle", oilStation.oilStationTransform);
        // Two audio sources: the loop source on the station object and the general source on its
        // machine child.
        oilStation.oilStationAudioSourceMachineLoop = oilStation.gameObject.AddComponent<AudioSource>();
        oilStation.oilStationAudioSourceGeneral = oilStation.oilStationTransform.gameObject.AddComponent<AudioSource>();
        oilStation.clip_OilStationFinished = Clip("OilStationFinished");
        oilStation.clip_OilStationOilSlurping = Clip("OilSlurping");
        oilStation.oilToConsumeBar = Bar("OilStation_OilToConsumeBar", oilStation.transform);

        // The airlock: inner door between the ship and the chamber, outer door to space
        S_PlayerShip_Door Door(string name, float z)
        {
            GameObject g = Obj(name, shipT, 0, 1.5f, z);
            // Put on Unity's Ignore Raycast layer, which default raycast masks leave out, so the
            // large door trigger does not catch rays; the leaves keep the default layer.
            g.layer = LayerMask.NameToLayer("Ignore Raycast");
            // A 4 by 3 by 3 trigger around the doorway.
            Box(g, 4, 3, 3, true);
            // Two 1-unit leaves centred at x = -0.5 and 0.5 meet in the middle and span 2 units
            // when closed.
            GameObject left = Obj(name + "_Left", g.transform, -0.5f), right = Obj(name + "_Right", g.transform, 0.5f);
            Box(left, 1, 3, 0.2f);
            Box(right, 1, 3, 0.2f);
            S_PlayerShip_Door door = g.AddComponent<S_PlayerShip_Door>();
            // The door's leaves and sound are private fields, so they are filled by name.
            Set(door, "leftDoorPart", left.transform);
            Set(door, "rightDoorPart", right.transform);
            Set(door, "doorSound", g.AddComponent<AudioSource>());
            return door;
        }
        // The chamber at z = -5.5 sits between the inner door at -4 and the outer door at -7.
        S_PlayerShip_Modules_VoidChamber voidChamber = Obj("PlayerShip_VoidChamber", shipT, 0, 0, -5.5f).AddComponent<S_PlayerShip_Modules_VoidChamber>();
        ship.voidChamber = voidChamber;
        voidChamber.leverInsideShip = insideLever;
        voidChamber.leverOutsideShip = outsideLever;
        voidChamber.doorInsideShip = Door("PlayerShip_Door_InsideShip", -4);
        voidChamber.doorOutsideShip = Door("PlayerShip_Door_OutsideShip", -7);

        // The volumes that tell where the player is (mesh colliders: unit cubes scaled)
        void Volume(string name, S_PlayerShip_ColliderDetector.ColliderType type, float z, float sizeX, float sizeZ)
        {
            GameObject g = Obj(name, shipT, 0, 2, z);
            // The MeshCollider sits on a scaled unit cube, so the scale is the size of the volume:
            // 4 high and centred at y = 2, it spans y from 0 to 4.
            g.transform.localScale = new Vector3(sizeX, 4, sizeZ);
            g.AddComponent<MeshCollider>();
            g.AddComponent<S_PlayerShip_ColliderDetector>().myType = type;
        }
        // The inside-ship volume spans z -4 to 8, the void chamber -7 to -4 and the cockpit 5 to
        // 8. So the cockpit lies within the inside-ship volume, and the chamber borders it at the
        // inner door.
        Volume("PlayerShip_Volume_InsideShip", S_PlayerShip_ColliderDetector.ColliderType.InsideShip, 2, 10, 12);
        Volume("PlayerShip_Volume_VoidChamber", S_PlayerShip_ColliderDetector.ColliderType.VoidChamber, -5.5f, 6, 3);
        Volume("PlayerShip_Volume_Cockpit", S_PlayerShip_ColliderDetector.ColliderType.Cockpit, 6.5f, 4, 3);

        // SFX and VFX
        S_SFX sfx = Obj("SFX").AddComponent<S_SFX>();
        // S_GeneralControl calls GoOutSpace and ReturnToShip on this when the player leaves or
        // re-enters the ship.
        general.sfx = sfx;
        sfx.generalAudioSource3D = Obj("SFX_AudioSource3D", sfx.transform).AddComponent<AudioSource>();
        sfx.clip_leverPulled = Clip("LeverPulled");
        sfx.clip_bonkSound = Clip("Bonk");
        sfx.clip_AsteroidDestroyed = Clip("AsteroidDestroyed");
        sfx.clip_BatHitsMetal = Clip("BatHitsMetal");
        // The mixer and the snapshots are created bare, with only a name.
        sfx.audioMixer = new AudioMixer { name = "Mixer" };
        sfx.insideShipSnapshot = new AudioMixerSnapshot { name = "InsideShip" };
        sfx.outSpaceSnapshot = new AudioMixerSnapshot { name = "OutSpace" };

        S_VFX vfx = Obj("VFX").AddComponent<S_VFX>();
        // The effect templates go under the inactive Prefabs container.
        vfx.prefab_ParticlesOil = Obj("Particles_Oil", prefabs.transform);
        vfx.prefab_ParticlesEnergy = Obj("Particles_Energy", prefabs.transform);
        vfx.prefab_ParticlesVoidolite = Obj("Particles_Voidolite", prefabs.transform);
        vfx.prefab_ParticlesVoidmite = Obj("Particles_Voidmite", prefabs.transform);

        // The player: walking and space controllers, the camera as child 0, the tools on the camera
        GameObject player = Obj("Player", followed.transform);
        // The player is a child of the followed object, so moving the ship in ship mode carries
        // the player along.
        player.tag = "Player";
        player.layer = playerLayer;
        Rigidbody body = player.AddComponent<Rigidbody>();
        // Unity gravity is off for the player's body.
        body.useGravity = false;
        CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
        capsule.radius = 0.3f;
        // A second box collider, disabled, beside the active capsule.
        Box(player, 0.6f, 0.6f, 0.6f).enabled = false;
        // The camera sits at eye height 1.4 and is created as the player's first child.
        GameObject camera = Obj("Main Camera", player.transform, 0, 1.4f, 0);
        camera.tag = "MainCamera";
        camera.layer = playerLayer;
        camera.AddComponent<Camera>();

        BRIDAVAN_FirstPersonControllerRigidbody walking = player.AddComponent<BRIDAVAN_FirstPersonControllerRigidbody>();
        general.s_firstPersonController = walking;
        walking.playerCamera = camera.transform;
        // A layer mask, not a layer: 1 selects only layer 0 (Default), the layer the ship floor is
        // on.
        Set(walking, "groundMask", (LayerMask)1);
        Set(walking, "jumpForce", 0.5f);
        BRIDAVAN_FirstPersonControllerRigidbodyInSpace inSpace = player.AddComponent<BRIDAVAN_FirstPersonControllerRigidbodyInSpace>();
        general.s_FirstPersonControllerInSpace = inSpace;
        // Starts disabled; PlayerIsOutsideTheShipSomehow enables it and disables the walking
        // controller.
        inSpace.enabled = false;
        Set(inSpace, "thrustForce", 1000f);
        Set(inSpace, "rollSpeed", 5f);

        S_Player stats = player.AddComponent<S_Player>();
        general.player = stats;
        S_Player_HealthSystem health = player.AddComponent<S_Player_HealthSystem>();
        stats.healthSystem = health;
        S_Player_WeaponSystem weapons = player.AddComponent<S_Player_WeaponSystem>();
        stats.weaponSystem = weapons;
        // Bit 0 (Default) plus the enemy layer's bit: with the enemy layer at 8 this is 1 | 256 =
        // 257.
        weapons.affectAttackLayermask = 1 | 1 << enemyLayer;
        // All three tools share the same offset in front of the camera.
        GameObject bat = Obj("Tool_Bat", camera.transform, 0.3f, -0.3f, 0.5f), drill = Obj("Tool_Drill", camera.transform, 0.3f, -0.3f, 0.5f);
        GameObject welder = Obj("Tool_Welder", camera.transform, 0.3f, -0.3f, 0.5f);
        // Bat, drill, welder: the same order as the HUD tool images built below.
        weapons.animatorObjects = new[] { bat, drill, welder };
        weapons.weaponAnimator = bat.AddComponent<Animator>();
        weapons.drillAnimator = drill.AddComponent<Animator>();
        weapons.drillRotationalPart = Obj("Tool_Drill_RotationalPart", drill.transform).transform;
        weapons.weldingMachineAnimator = welder.AddComponent<Animator>();
        weapons.myAudioSourceUI = player.AddComponent<AudioSource>();
        weapons.myAudioSourceSFX = player.AddComponent<AudioSource>();
        weapons.audioSourceLoop = Obj("Tool_LoopAudio", player.transform).AddComponent<AudioSource>();
        weapons.attackSound = Clip("BatSwing");
        weapons.clip_ChangeTool = Clip("ChangeTool");
        weapons.clip_DrillingLoop = Clip("DrillingLoop");
        weapons.clip_WeldingLoop = Clip("WeldingLoop");
        S_PlayerInteractor interactor = player.AddComponent<S_PlayerInteractor>();
        // Mask 1 is the Default layer, which holds the lever and deposit boxes; the door triggers
        // on Ignore Raycast are outside it.
        interactor.interactionLayers = 1;

        // The HUD
        Transform hud = Obj("HUD").transform;
        // Shared: it is the parent of the resource texts and the object the ship displayer holds.
        Transform playerResources = Obj("HUD_PlayerResources", hud).transform;
        stats.text_Oil = Text<TextMeshProUGUI>("HUD_Oil", playerResources);
        stats.text_Energy = Text<TextMeshProUGUI>("HUD_Energy", playerResources);
        stats.text_Debris = Text<TextMeshProUGUI>("HUD_Debris", playerResources);
        stats.voidoliteBar = Bar("HUD_VoidoliteBar", hud);
        health.healthBar = Bar("HUD_HealthBar", hud);
        health.staminaBar = Bar("HUD_StaminaBar", hud);
        interactor.interactorDialog = Text<TextMeshProUGUI>("HUD_InteractorDialog", hud);
        interactor.mininingBar = Bar("HUD_MiningBar", hud);
        interactor.repairingBar = Bar("HUD_RepairingBar", hud);
        S_Player_UI_WeaponSystem toolsUI = Obj("HUD_Tools", hud).AddComponent<S_Player_UI_WeaponSystem>();
        // One Image per tool, in the bat, drill, welder order.
        toolsUI.selectionImageOfTools = new[] { "Bat", "Drill", "Welder" }.Select(n => Obj("HUD_Tool_" + n, toolsUI.transform).AddComponent<Image>()).ToArray();
        // Two groups, one set to show while the player is alive and one while the player is dead.
        foreach (bool whenAlive in new[] { true, false })
        {
            GameObject group = Obj(whenAlive ? "HUD_AliveGroup" : "HUD_DeadGroup", hud);
            group.AddComponent<CanvasGroup>();
            group.AddComponent<S_UIPlayer_DisplayCanvasGroupAliveStatus>().displayWhenAlive = whenAlive;
        }
        S_UI_SystemStatusIndicator indicator = Obj("HUD_SystemStatus", hud).AddComponent<S_UI_SystemStatusIndicator>();
        indicator.imageGenerator = Obj("HUD_Status_Generator", indicator.transform).AddComponent<Image>();
        indicator.imageThruster = Obj("HUD_Status_Thruster", indicator.transform).AddComponent<Image>();
        indicator.imageDetector = Obj("HUD_Status_Detector", indicator.transform).AddComponent<Image>();
        indicator.enabledColor = Color.green;
        indicator.disabledColor = Color.red;
        S_UI_Tutorial tutorial = Obj("HUD_Tutorial", hud).AddComponent<S_UI_Tutorial>();
        tutorial.tutorialWindow = Obj("HUD_TutorialWindow", tutorial.transform);
        tutorial.messageEnableTutorial = Obj("HUD_TutorialEnableMessage", tutorial.transform);
        tutorial.messageDisableTutorial = Obj("HUD_TutorialDisableMessage", tutorial.transform);
        S_UI_PlayerShipDisplayer displayer = Obj("HUD_ShipDisplayer", hud).AddComponent<S_UI_PlayerShipDisplayer>();
        displayer.playerResources = playerResources.gameObject;
        displayer.shipSystems = Obj("HUD_ShipSystems", hud).gameObject;
        S_EndScreen endScreen = Obj("HUD_EndScreen", hud).AddComponent<S_EndScreen>();
        endScreen.voidoliteMinedIndicator = Obj("HUD_VoidoliteMined", endScreen.transform);
        // Host's State reports endScreen by finding an object with this exact name.
        endScreen.endScreenIndicator = Obj("HUD_EndScreenWindow", endScreen.transform);
        Set(Obj("HUD_RandomText", hud).AddComponent<S_UIUtils_RandomTextGenerator>(), "textComponent", Text<TextMeshProUGUI>("HUD_RandomTextScreen", hud));

        // Space: prefabs, placed asteroids and debris outside the void chamber, the generator and the spawner
        GameObject SpaceObject(string name, Transform parent, float x, float y, float z, float scale, int mineable = -1, bool debris = false)
        {
            // Space objects get a mesh collider and a rigidbody without gravity; mineable is an
            // index into MineableType, and -1 means none.
            GameObject g = Obj(name, parent, x, y, z, scale);
            g.AddComponent<MeshCollider>();
            g.AddComponent<Rigidbody>().useGravity = false;
            if (mineable >= 0) g.AddComponent<M_MineableResource>().myType = (M_MineableResource.MineableType)mineable;
            if (debris) g.AddComponent<M_SpaceDebris>();
            // Only mineable or debris objects get a Highlight child.
            if (mineable >= 0 || debris) Obj("Highlight", g.transform);
            return g;
        }
        // A one-element template array, made under the inactive Prefabs container.
        GameObject[] Prefab(string name, int mineable = -1, bool debris = false) => new[] { SpaceObject(name, prefabs.transform, 0, 0, 0, 1, mineable, debris) };

        // Four placed objects at height 1.4 and scale 0.8. They have no parent, so their positions
        // are world values, and with the ship object at the origin they lie at z -10 and -13,
        // beyond the outer door at z = -7. Type indices 0, 1 and 2 go with the oil, energy and
        // voidolite names; the debris uses -1.
        foreach ((string name, float x, float z, int type, bool debris) in new[] { ("Asteroid_Oil", -4f, -10f, 0, false), ("Asteroid_Energy", 4f, -13f, 1, false),
            ("Asteroid_Voidolite", -4f, -13f, 2, false), ("SpaceDebris", 4f, -10f, -1, true) })
            SpaceObject(name, null, x, 1.4f, z, 0.8f, type, debris).AddComponent<M_Asteroid>();

        S_EnvironmentGenerator environment = Obj("EnvironmentGenerator").AddComponent<S_EnvironmentGenerator>();
        environment.environmentContainer = Obj("EnvironmentContainer").transform;
        // Spawning happens within a 160-unit cube.
        Set(environment, "spawnAreaSize", new Vector3(160, 160, 160));
        // Every spawn group shares these limits; only the amount varies.
        SpawnParameters Parameters(GameObject[] prefabsToSpawn, int amount = 4) => new SpawnParameters
        {
            prefabs = prefabsToSpawn, spawnAmount = amount, maxDistanceToShip = 30, minScale = 0.5f, maxScale = 3, mass = 10000, minVelocity = 0.1f, maxVelocity = 1
        };
        environment.spawnParameters_BigAsteroids = Parameters(Prefab("Asteroid_Big"));
        environment.spawnParameters_defaultAsteroids = Parameters(Prefab("Asteroid_Default"));
        environment.spawnParameters_energyAsteroids = Parameters(Prefab("Asteroid_Energy", 1));
        environment.spawnParameters_oilAsteroids = Parameters(Prefab("Asteroid_Oil", 0));
        environment.spawnParameters_spaceDebrisAsteroids = Parameters(Prefab("SpaceDebris", -1, true));
        // Voidolite asteroids spawn 24, and every other group spawns the default 4.
        environment.spawnParameters_voidoliteAsteroids = Parameters(Prefab("Asteroid_Voidolite", 2), 24);

        // The enemy template sits under the inactive Prefabs and on the enemy layer, which the
        // player's attack mask includes.
        GameObject voidmite = Obj("Voidmite", prefabs.transform);
        voidmite.layer = enemyLayer;
        Box(voidmite, 1, 1, 1);
        Rigidbody voidmiteBody = voidmite.AddComponent<Rigidbody>();
        voidmiteBody.useGravity = false;
        // Physics does not rotate the body, and a linear damping of 3 slows this gravity-free
        // body.
        voidmiteBody.freezeRotation = true;
        voidmiteBody.linearDamping = 3;
        M_Voidmite mite = voidmite.AddComponent<M_Voidmite>();
        // The rigidbody and the skull model are private fields, so they are filled by name.
        Set(mite, "rB", voidmiteBody);
        Set(mite, "skullModel", Obj("Voidmite_Skull", voidmite.transform).transform);
        mite.eyeTransform = Obj("Voidmite_Eye", voidmite.transform, 0, 0, 0.4f).transform;
        mite.healthBar = Bar("Voidmite_HealthBar", voidmite.transform);
        mite.audioSource = voidmite.AddComponent<AudioSource>();
        mite.clip_Attack = Clip("VoidmiteAttack");
        mite.clip_Dead = Clip("VoidmiteDead");
        mite.clip_ReceiveDamage = Clip("VoidmiteHurt");
        S_EnemySpawner spawner = Obj("EnemySpawner").AddComponent<S_EnemySpawner>();
        // The spawner's private enemyPrefab is the inactive voidmite template.
        Set(spawner, "enemyPrefab", voidmite);
    }
}
