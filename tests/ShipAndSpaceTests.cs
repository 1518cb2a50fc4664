/*
 * Runs xUnit facts that drive the game scene through Play's scripted key, look, face and wait
 * steps, then check the ship's modules, HUD, voidmite enemies, enemy spawner, asteroid field,
 * player health and control modes. Each fact starts from Play.Game and reaches components by scene
 * name or through the S_PlayerShip and S_GeneralControl instances. Three static helpers are
 * shared: State reads a voidmite's private state, Spawn forces one enemy out of the spawner and
 * places it, and GoOut walks the player off the ship. Checks made after a wait depend on the time
 * that has passed, so the order of steps inside each fact matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using Mode = S_GeneralControl.CurrentControlMode;

/// <summary>
/// Holds no fields; each fact's setup comes from Play.Game at its top and from the static helpers
/// below.
/// </summary>
public class ShipAndSpaceTests
{
    /// <summary>
    /// Reads the non-public currentState field by reflection and compares the enum's name as a
    /// string, such as "Wander" or "Cooldown"; if the field is renamed, GetField returns null and
    /// GetValue throws a NullReferenceException.
    /// </summary>
    static string State(M_Voidmite mite) => typeof(M_Voidmite).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mite).ToString();

    // the spawner's own ForceSpawn, then the new voidmite placed before its Start
    static M_Voidmite Spawn(Vector3 at)
    {
        Transform spawner = GameObject.Find("EnemySpawner").transform;
        spawner.GetComponent<S_EnemySpawner>().ForceSpawn();
        // The spawned mite is taken as the spawner's last child, so this relies on ForceSpawn
        // parenting the new enemy under the spawner transform, the same child count that
        // EnemySpawner watches.
        M_Voidmite mite = spawner.GetChild(spawner.childCount - 1).GetComponent<M_Voidmite>();
        // Callers pass points relative to the ship or the player, and the target each mite picks
        // in Voidmites and VoidmiteTargets depends on this starting position.
        mite.transform.position = at;
        return mite;
    }

    // onto the platform behind the ship, out of its volumes, then backwards past 15 from its centre
    static void GoOut(S_GeneralControl game)
    {
        game.s_firstPersonController.transform.position = new Vector3(0, 0, -12);
        // The 0.3 s wait lets the move settle before 0.8 s of backward walking; ControlModeChanges
        // then expects FirstPerson_OutsideShip and the outside audio snapshot.
        Play.Run("wait 0.3", "key s 0.8");
    }

    [Fact]
    public void Levers()
    {
        S_GeneralControl game = Play.Game();
        S_PlayerShip_Modules_Thrusters thrusters = S_PlayerShip.instance.thrusters;
        S_Interactables_BasicLever lever = thrusters.moduleLever;
        AudioSource audio = game.sfx.generalAudioSource3D;
        // Builds the two end rotations from the lever's configured Euler angles; every rotation
        // check below allows one degree of difference from either end.
        Quaternion on = Quaternion.Euler(lever.localOnEulers), off = Quaternion.Euler(lever.localOffEulers);
        // The lever starts at its off rotation once facing it has had 1.5 s to settle.
        Play.Run("face PlayerShip_Lever_Thruster", "wait 1.5");
        Assert.True(Quaternion.Angle(off, lever.rotationLever.localRotation) < 1);

        // One F press flips both the lever state and the thrusters' moduleEnabled, and plays
        // clip_leverPulled through the general 3D source exactly once.
        Play.Run("key f");
        Assert.True(lever.leverCurrentState && thrusters.moduleEnabled);
        Assert.Same(game.sfx.clip_leverPulled, audio.lastPlayed);
        Assert.Equal(1, audio.playCount);
        Play.Run("wait 0.5");
        // After 0.5 s the lever sits 30 to 150 degrees from off, so it turns over time rather than
        // snapping; after 1.7 s in all it is within a degree of on.
        Assert.InRange(Quaternion.Angle(off, lever.rotationLever.localRotation), 30, 150);
        Play.Run("wait 1.2");
        Assert.True(Quaternion.Angle(on, lever.rotationLever.localRotation) < 1);

        // The second press reverses everything in the same 1.7 s, and playCount 2 shows that each
        // toggle plays the sound once.
        Play.Run("key f", "wait 1.7");
        Assert.False(lever.leverCurrentState || thrusters.moduleEnabled);
        Assert.Equal(2, audio.playCount);
        Assert.True(Quaternion.Angle(off, lever.rotationLever.localRotation) < 1);
    }

    [Fact]
    public void Detector()
    {
        Play.Game();
        S_PlayerShip_Modules_Detector detector = S_PlayerShip.instance.detector;
        // Before the lever is pulled, the detector screen is hidden and the dish antenna sits at 0
        // degrees of z.
        Assert.False(detector.screenCanvas.activeSelf);
        Assert.Equal(0, detector.dishAntenna.localEulerAngles.z);

        Play.Run("face PlayerShip_Lever_Detector", "key f", "wait 0.2");
        Assert.True(detector.moduleEnabled && detector.screenCanvas.activeSelf && detector.canvasEnemyDetection.activeSelf && detector.canvasResourcesDetection.activeSelf);
        // The status bar's x-scale reads 0.2 after the 0.2 s wait, checked to three decimals.
        Assert.Equal(0.2f, detector.statusBar.rectTransform.localScale.x, 3);
        float start = detector.dishAntenna.localEulerAngles.z;
        Play.Run("wait 1");
        // The dish turns 30 degrees of z in one second. localEulerAngles wraps into 0 to 360, so
        // the difference holds only while no wrap happens: starting near 6 degrees, it ends near
        // 36.
        Assert.Equal(30, detector.dishAntenna.localEulerAngles.z - start, 0);

        // no electricity: the generator's lever off
        Play.Run("face PlayerShip_Lever_Generator", "key f");
        // Pressing F at the generator lever cuts electricity. The detector's moduleEnabled is not
        // touched, yet all three of its canvases hide.
        Assert.False(S_PlayerShip.instance.HasElectricity());
        Assert.False(detector.screenCanvas.activeSelf || detector.canvasEnemyDetection.activeSelf || detector.canvasResourcesDetection.activeSelf);
        // With no electricity the antenna freezes: its angle is exactly equal after half a second.
        float stopped = detector.dishAntenna.localEulerAngles.z;
        Play.Run("wait 0.5");
        Assert.Equal(stopped, detector.dishAntenna.localEulerAngles.z);
    }

    [Fact]
    public void Hud()
    {
        S_GeneralControl game = Play.Game();
        S_Player player = game.player;
        // Reads the three status images in a fixed order, Generator, Thruster, Detector; at the
        // start only the generator is green.
        Color[] Lights() => new[] { "Generator", "Thruster", "Detector" }.Select(n => Play.Find<Image>("HUD_Status_" + n).color).ToArray();
        Assert.Equal(new[] { Color.green, Color.red, Color.red }, Lights());
        // Setting moduleEnabled directly, without the lever, is enough to turn the thruster light
        // green within 0.1 s.
        S_PlayerShip.instance.thrusters.moduleEnabled = true;
        Play.Run("wait 0.1");
        Assert.Equal(new[] { Color.green, Color.green, Color.red }, Lights());

        S_UI_PlayerShipDisplayer displayer = Play.Find<S_UI_PlayerShipDisplayer>("HUD_ShipDisplayer");
        Assert.True(displayer.playerResources.activeSelf && !displayer.shipSystems.activeSelf);
        // The displayer swaps its two panels with the control mode; the mode is set back
        // afterwards so the tutorial and resource keys below act in first person.
        game.currentControlMode = Mode.Ship;
        Play.Run("wait 0.1");
        Assert.True(!displayer.playerResources.activeSelf && displayer.shipSystems.activeSelf);
        game.currentControlMode = Mode.FirstPerson_InsideShip;

        S_UI_Tutorial tutorial = Play.Find<S_UI_Tutorial>("HUD_Tutorial");
        Assert.False(tutorial.tutorialWindow.activeSelf);
        // Each T press flips the tutorial window and swaps which of the two hint messages is
        // shown.
        Play.Run("key t");
        Assert.True(tutorial.tutorialWindow.activeSelf && tutorial.messageDisableTutorial.activeSelf && !tutorial.messageEnableTutorial.activeSelf);
        Play.Run("key t");
        Assert.True(!tutorial.tutorialWindow.activeSelf && !tutorial.messageDisableTutorial.activeSelf && tutorial.messageEnableTutorial.activeSelf);

        // Distinct counts of 1, 2, 3 and 5 let each text and bar be matched to its own resource.
        player.ObjectCollected(S_Player.CollectedObjectType.Oil);
        for (int i = 0; i < 2; i++) player.ObjectCollected(S_Player.CollectedObjectType.Energy);
        for (int i = 0; i < 3; i++) player.ObjectCollected(S_Player.CollectedObjectType.SpaceDebris);
        for (int i = 0; i < 5; i++) player.ObjectCollected(S_Player.CollectedObjectType.Voidolite);
        // Key x leaves health at 80, as HealthAndStaminaRegenerate also expects, so the bars read
        // 0.8 for health and 0.4 for this stamina of 40.
        player.healthSystem.currentStamina = 40;
        Play.Run("key x");
        Assert.Equal(("1", "2", "3"), (player.text_Oil.text, player.text_Energy.text, player.text_Debris.text));
        // The voidolite bar's x-scale is units over voidoliteNeeded; if voidoliteNeeded were 20,
        // five units would give 0.25.
        Assert.Equal(5f / player.voidoliteNeeded, player.voidoliteBar.rectTransform.localScale.x, 3);
        Assert.Equal(0.8f, player.healthSystem.healthBar.rectTransform.localScale.x, 2);
        Assert.Equal(0.4f, player.healthSystem.staminaBar.rectTransform.localScale.x, 2);

        TMP_Text screen = Play.Find<TMP_Text>("HUD_RandomTextScreen");
        string text = screen.text;
        // The screen shows three 8-character groups without spaces, split by single spaces; 0.3 s
        // later it keeps that form but holds different text.
        Assert.Matches(@"^\S{8} \S{8} \S{8}$", text);
        Play.Run("wait 0.3");
        Assert.Matches(@"^\S{8} \S{8} \S{8}$", screen.text);
        Assert.NotEqual(text, screen.text);
    }

    [Fact]
    public void Voidmites()
    {
        Play.Game();
        // Spawned 40 units out along z, far from the ship, so the mite starts by wandering.
        M_Voidmite mite = Spawn(new Vector3(0, 1, 40));
        Play.Run("wait 0.2");
        Transform target = mite.currentChasingTarget;
        Assert.True(target.CompareTag("WeakPoint"));
        Assert.Equal("Wander", State(mite));
        // After 0.2 s it already has a weak point as its target, moves at speed 2 to one decimal,
        // and keeps its health bar hidden.
        Assert.Equal(2, mite.GetComponent<Rigidbody>().linearVelocity.magnitude, 1);
        Assert.False(mite.healthBar.gameObject.activeSelf);

        // within detection range of its target: chase, charge, attack, cool down
        S_PlayerShipWeakPoint weakPoint = target.GetComponent<S_PlayerShipWeakPoint>();
        float health = weakPoint.GetStatus();
        mite.transform.position = target.position + new Vector3(0, 0, 6);
        var states = new List<string>();
        // Polls every 0.02 s, at most 150 times or 3 s, and records only changes of state,
        // stopping once Cooldown is reached. The list must be exactly Chase, Charging, Attack,
        // Cooldown, with no other state in between.
        for (int i = 0; i < 150 && State(mite) != "Cooldown"; i++)
        {
            Play.Run("wait 0.02");
            if (states.LastOrDefault() != State(mite)) states.Add(State(mite));
        }
        Assert.Equal(new[] { "Chase", "Charging", "Attack", "Cooldown" }, states);
        // A single attack takes exactly voidmiteDamage off the weak point's status.
        Assert.Equal(health - mite.voidmiteDamage, weakPoint.GetStatus());
        Assert.Same(mite.clip_Attack, mite.audioSource.lastPlayed);
        Play.Run("wait 1");
        Assert.Equal("Cooldown", State(mite));

        // 35 damage takes health from 100 to 65, switches the mite to Recoil, plays the hurt clip,
        // and pushes it along the given direction at more than 7 units per second on z.
        mite.TakeDamage(35, Vector3.forward);
        Play.Run("wait 0.1");
        Assert.Equal("Recoil", State(mite));
        Assert.Equal(65, mite.myHealth);
        Assert.Same(mite.clip_ReceiveDamage, mite.audioSource.lastPlayed);
        Assert.True(mite.GetComponent<Rigidbody>().linearVelocity.z > 7);

        // down to exactly zero: dead, and it stays so
        mite.TakeDamage(65, Vector3.forward);
        // isAlive is already false right after the call, before any frame runs, while the Dead
        // state only shows after the 0.1 s wait.
        Assert.False(mite.isAlive);
        Assert.Same(mite.clip_Dead, mite.audioSource.lastPlayed);
        Assert.Contains(GameObject.all, g => g.name == "Particles_Voidmite(Clone)" && g.activeInHierarchy);
        Play.Run("wait 0.1");
        Assert.Equal("Dead", State(mite));
        Play.Run("wait 1");
        // Unity's overloaded equality reports a destroyed object as null, so this shows the mite
        // was destroyed within a second of dying.
        Assert.True(mite == null);
    }

    [Fact]
    public void EnemySpawner()
    {
        // Unlike the other facts this one passes voidmites: true, then waits for spawns to appear
        // without calling ForceSpawn.
        Play.Game(voidmites: true);
        S_EnemySpawner spawner = Play.Find<S_EnemySpawner>("EnemySpawner");
        Transform player = S_GeneralControl.instance.player.playerTransform;
        // The child index passed in is the count before the spawn, which is the new enemy when it
        // is appended as the last child.
        float Distance(int child) => Vector3.Distance(spawner.transform.GetChild(child).position, player.position);
        void OffScreen(int child)
        {
            // A point is on screen only if both viewport coordinates lie in 0 to 1 and z is not
            // negative; an enemy behind the camera counts as off screen.
            Vector3 v = Camera.main.WorldToViewportPoint(spawner.transform.GetChild(child).position);
            Assert.False(v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1 && v.z >= 0);
        }
        // Seeded 0.1 s before the loop starts, so with the 1.9 s minimum gap the first spawn must
        // come at least 1.8 s into the loop.
        var times = new List<float> { Time.time - 0.1f };
        // Steps 0.1 s at a time, at most 200 steps or 20 s, until two spawns are seen; the seed
        // makes three entries.
        for (int i = 0; i < 200 && times.Count < 3; i++)
        {
            int before = spawner.transform.childCount;
            Play.Run("wait 0.1");
            if (spawner.transform.childCount == before) continue;
            times.Add(Time.time);
            // The 8 to 25 band used below is widened by 0.2 on each side, since here the new mite
            // may have moved during the wait before it is measured.
            Assert.InRange(Distance(before), 7.8f, 25.2f);
            OffScreen(before);
        }
        Assert.Equal(3, times.Count);
        // Pairs each time with the next one, so every gap between spawns must be at least 1.9 s.
        Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), dt => Assert.True(dt >= 1.9f));

        for (int i = 0; i < 12; i++)
        {
            // Two children come from the timed spawns. A call that adds no child is skipped, and
            // the count must end at exactly 10 after twelve calls, so calls past that count add
            // nothing.
            int before = spawner.transform.childCount;
            spawner.ForceSpawn();
            if (spawner.transform.childCount == before) continue;
            // where the spawner searched: off screen, on the player's plane
            Assert.InRange(Distance(before), 8, 25);
            // A forced spawn is measured at once, so the unwidened 8 to 25 band applies, and its
            // height must match the player's to three decimals.
            OffScreen(before);
            Assert.Equal(player.position.y, spawner.transform.GetChild(before).position.y, 3);
        }
        Assert.Equal(10, spawner.transform.childCount);
        // Checked after a 0.1 s wait rather than at once.
        spawner.ClearAllEnemies();
        Play.Run("wait 0.1");
        Assert.Equal(0, spawner.transform.childCount);
    }

    [Fact]
    public void Environment()
    {
        Play.Game();
        S_EnvironmentGenerator environment = Play.Find<S_EnvironmentGenerator>("EnvironmentGenerator");
        var all = new[] { environment.spawnParameters_BigAsteroids, environment.spawnParameters_defaultAsteroids, environment.spawnParameters_energyAsteroids,
            environment.spawnParameters_oilAsteroids, environment.spawnParameters_spaceDebrisAsteroids, environment.spawnParameters_voidoliteAsteroids };
        var positions = new Dictionary<GameObject, Vector3>();
        // Each of the six parameter sets must hold exactly spawnAmount entries; entries may be
        // null, but at least one is not, and only those are checked.
        foreach (SpawnParameters parameters in all)
        {
            Assert.Equal(parameters.spawnAmount, parameters.spawnedElements.Count);
            Assert.Contains(parameters.spawnedElements, e => e != null);
            foreach (GameObject element in parameters.spawnedElements.Where(e => e != null))
            {
                Transform t = element.transform;
                Rigidbody body = element.GetComponent<Rigidbody>();
                // Each element is named after the set's first prefab and is parented to the
                // environment container.
                Assert.Equal(parameters.prefabs[0].name + "(Clone)", element.name);
                Assert.Same(environment.environmentContainer, t.parent);
                // The element is at least maxDistanceToShip from the origin, where the ship
                // starts, and stays within 80 on every axis.
                Assert.True(t.position.magnitude >= parameters.maxDistanceToShip);
                Assert.All(new[] { t.position.x, t.position.y, t.position.z }, c => Assert.InRange(c, -80, 80));
                Assert.InRange(t.localScale.x, parameters.minScale, parameters.maxScale);
                // Scale must be uniform and the rotation must not be identity.
                Assert.True(t.localScale == Vector3.one * t.localScale.x && t.rotation != Quaternion.identity);
                Assert.InRange(body.linearVelocity.magnitude, parameters.minVelocity - 0.001f, parameters.maxVelocity + 0.001f);
                // Rigidbody mass is the set's mass times the scale; a mass of 10 at scale 1.5
                // gives 15.
                Assert.Equal(parameters.mass * t.localScale.x, body.mass, 3);
                positions[element] = t.position;
            }
        }
        // The asteroid placed in the scene is checked for drift along with the generated ones.
        GameObject placed = GameObject.Find("Asteroid_Oil");
        positions[placed] = placed.transform.position;
        Play.Run("wait 1");
        foreach (var (element, position) in positions)
        {
            Vector3 velocity = element.GetComponent<Rigidbody>().linearVelocity;
            Assert.True(velocity.magnitude > 0);
            // After one second each body has moved by its velocity times one second, within 0.05,
            // so it drifts at a steady speed.
            Assert.True(Vector3.Distance(position + velocity, element.transform.position) < 0.05f);
        }
    }

    [Fact]
    public void HealthAndStaminaRegenerate()
    {
        S_Player player = Play.Game().player;
        S_Player_HealthSystem health = player.healthSystem;
        health.currentStamina = 50;
        // Starting from health 80 and stamina 50, two seconds of regeneration add twice each
        // restoration rate.
        Play.Run("key x", "wait 2");
        Assert.Equal(80 + 2 * health.healthRestorationRate, health.currentHealth, 1);
        Assert.Equal(50 + 2 * health.staminaRestorationRate, health.currentStamina, 1);
        // From 99.9, a second of regeneration would pass the maximum, yet both values end exactly
        // at their maximums.
        health.currentHealth = health.currentStamina = 99.9f;
        Play.Run("wait 1");
        Assert.Equal(health.maxHealth, health.currentHealth);
        Assert.Equal(health.maxStamina, health.currentStamina);
    }

    [Fact]
    public void EndScreen()
    {
        S_Player player = Play.Game().player;
        S_EndScreen end = Play.Find<S_EndScreen>("HUD_EndScreen");
        // the scene holds enough voidolite asteroids to reach it
        SpawnParameters voidolite = Play.Find<S_EnvironmentGenerator>("EnvironmentGenerator").spawnParameters_voidoliteAsteroids;
        Assert.True(voidolite.spawnedElements.Count(g => g != null && g.activeInHierarchy) >= player.voidoliteNeeded);
        Assert.False(end.endScreenIndicator.activeSelf);
        player.voidoliteUnits = player.voidoliteNeeded;
        Play.Run("wait 0.1");
        Assert.True(end.endScreenIndicator.activeSelf);
        Assert.False(end.voidoliteMinedIndicator.activeSelf);
        Play.Run("key space", "wait 0.5");
        Assert.False(end.endScreenIndicator.activeSelf);
    }

    [Fact]
    public void ShipMode()
    {
        S_GeneralControl game = Play.Game();
        S_ShipController ship = game.s_ShipController;
        Transform followed = ship.playerShip.transform;
        // Walks forward 1.2 s before pressing F, which takes the controls; at the spawn point F
        // leaves the player in first person, as ControlModeChanges shows.
        Play.Run("key w 1.2", "key f");
        Assert.Equal(Mode.Ship, game.currentControlMode);
        Assert.True(!game.s_firstPersonController.playerCamera.gameObject.activeSelf && ship.shipCamera.activeSelf);
        // GameObject.Find only returns active objects, so a null result for HUD_PlayerResources
        // means that panel is inactive.
        Assert.True(GameObject.Find("HUD_ShipSystems") != null && GameObject.Find("HUD_PlayerResources") == null);
        // The weapon keys and scroll wheel leave the weapon index at 0 while in ship mode.
        Play.Run("key 2", "scroll up");
        Assert.Equal(0, game.player.weaponSystem.currentWeaponToolIndex);

        // the thrusters are off: the ship stays
        Play.Run("key w 0.5", "look 10 0");
        // Position and rotation are exactly unchanged, not only close.
        Assert.Equal(Vector3.zero, followed.position);
        Assert.Equal(Quaternion.identity, followed.rotation);

        S_PlayerShip.instance.thrusters.moduleEnabled = true;
        Play.Run("key w 1");
        // With thrusters on, one second of W moves the ship about 5 units on z, and a look step of
        // 10 turns it 20 degrees.
        Assert.Equal(5, followed.position.z, 0);
        Play.Run("look 10 0");
        Assert.Equal(20, followed.eulerAngles.y, 1);
        Vector3 at = followed.position;
        // Turning off the generator stops movement even though the thrusters stay enabled.
        S_PlayerShip.instance.electricGenerator.moduleEnabled = false;
        Play.Run("key w 0.5");
        Assert.Equal(at, followed.position);

        // Leaving ship mode swaps the cameras back and shows the player resources panel again.
        Play.Run("key f");
        Assert.Equal(Mode.FirstPerson_InsideShip, game.currentControlMode);
        Assert.True(game.s_firstPersonController.playerCamera.gameObject.activeSelf && !ship.shipCamera.activeSelf);
        Assert.True(GameObject.Find("HUD_PlayerResources") != null);
    }

    [Fact]
    public void Doors()
    {
        S_GeneralControl game = Play.Game();
        Transform left = GameObject.Find("PlayerShip_Door_InsideShip_Left").transform, right = GameObject.Find("PlayerShip_Door_InsideShip_Right").transform;
        AudioSource sound = S_PlayerShip.instance.voidChamber.doorInsideShip.GetComponent<AudioSource>();
        // Facing the lever, stepping 0.4 s closer and facing it again puts the player within reach
        // for F.
        Play.Run("face PlayerShip_Lever_VoidChamberInsideShip", "key w 0.4", "face PlayerShip_Lever_VoidChamberInsideShip", "key f", "wait 0.2");
        Assert.Equal(1, sound.playCount);
        // 0.2 s after opening, the left door is partway between its closed -0.5 and open -2.5. By
        // 0.6 s both doors rest at ±2.5.
        Assert.InRange(left.localPosition.x, -2.4f, -0.6f);
        Play.Run("wait 0.4");
        Assert.Equal((-2.5f, 2.5f), (left.localPosition.x, right.localPosition.x));

        // Closing plays the sound a second time and returns the doors to ±0.5.
        Play.Run("key f", "wait 0.6");
        Assert.Equal(2, sound.playCount);
        Assert.Equal((-0.5f, 0.5f), (left.localPosition.x, right.localPosition.x));

        // forced shut on respawn: no sound
        Play.Run("key f", "wait 0.6");
        // The third press opens the doors with a third sound. Death and respawn then shut them
        // with no fourth sound and set the lever back to off.
        game.player.DamagePlayer(100);
        Play.Run("key space", "wait 0.6");
        Assert.Equal(3, sound.playCount);
        Assert.Equal(-0.5f, left.localPosition.x);
        Assert.False(S_PlayerShip.instance.voidChamber.leverInsideShip.leverCurrentState);

        // open, the player walks through the door's trigger and back: it shuts after its delay
        Play.Run("face PlayerShip_Lever_VoidChamberInsideShip", "key w 0.4", "face PlayerShip_Lever_VoidChamberInsideShip", "key f", "key w 0.4", "key s 0.8", "wait 2");
        // Opening plays the fourth sound. The doors are still open 2 s later and shut within a
        // further 1.6 s, so the count reaches 3 + open + shut = 5.
        Assert.Equal(-2.5f, left.localPosition.x);
        Play.Run("wait 1.6");
        Assert.Equal(-0.5f, left.localPosition.x);
        Assert.Equal(5, sound.playCount);
    }

    [Fact]
    public void Utils()
    {
        // Each line is given as a point and a direction: from the origin along (1,0,1) and from
        // (2,0,0) along (-1,0,1) they meet at t = s = 1, which is (1,0,1).
        Assert.Equal(new Vector3(1, 0, 1), BRIDAVAN_Utils.PuntoInterseccion(Vector3.zero, new Vector3(1, 0, 1), new Vector3(2, 0, 0), new Vector3(-1, 0, 1)));
        Assert.Equal(new Vector3(3, 0, 1), BRIDAVAN_Utils.PuntoInterseccion(new Vector3(0, 0, 1), Vector3.right, new Vector3(3, 0, -2), Vector3.forward));
        // Projects (3,5,0) onto the line through the origin and (10,0,0), which drops its y to
        // give (3,0,0).
        Assert.Equal(new Vector3(3, 0, 0), BRIDAVAN_Utils.PuntoMasProximoARecta(Vector3.zero, new Vector3(10, 0, 0), new Vector3(3, 5, 0)));

        GameObject parent = new GameObject("Parent");
        GameObject[] children = Enumerable.Range(0, 3).Select(i => new GameObject("Child" + i)).ToArray();
        foreach (GameObject child in children) child.transform.parent = parent.transform;
        // The GameObject overload destroys at once: the children compare equal to null, and the
        // child count is 0 without a frame passing.
        BRIDAVAN_Utils.DestroyAllMyChilds(parent);
        Assert.Equal(0, parent.transform.childCount);
        Assert.All(children, c => Assert.True(c == null));

        children[0] = new GameObject("Later");
        children[0].transform.parent = parent.transform;
        // With the Transform overload and false, the child survives until Host.Frames runs one
        // frame, then it is gone.
        BRIDAVAN_Utils.DestroyAllMyChilds(parent.transform, false);
        Assert.True(children[0] != null);
        Host.Frames(Host.FrameTime);
        Assert.True(children[0] == null);
        Assert.Equal(0, parent.transform.childCount);
    }

    [Fact]
    public void DamageClampedAtZero()
    {
        Play.Game();
        S_PlayerShip ship = S_PlayerShip.instance;
        foreach (S_PlayerShipWeakPoint weakPoint in ship.weakPointTargets.Select(t => t.GetComponent<S_PlayerShipWeakPoint>()))
        {
            float health = weakPoint.GetStatus();
            // Dealing health minus 5 leaves 5 and the weak point alive. A further 15 stops at 0
            // rather than -10, and more damage keeps it at 0.
            weakPoint.DealDamage(health - 5);
            Assert.Equal(5, weakPoint.GetStatus(), 3);
            Assert.True(weakPoint.IsAlive());
            weakPoint.DealDamage(15);
            Assert.Equal(0, weakPoint.GetStatus());
            Assert.False(weakPoint.IsAlive());
            weakPoint.DealDamage(15);
            Assert.Equal(0, weakPoint.GetStatus());
        }
        // With every weak point at zero, no module reports ready and the ship has no electricity.
        Assert.False(ship.detector.IsSystemReady() || ship.thrusters.IsSystemReady() || ship.electricGenerator.IsSystemReady() || ship.HasElectricity());
    }

    [Fact]
    public void ControlModeChanges()
    {
        S_GeneralControl game = Play.Game();
        Transform player = game.s_firstPersonController.transform;
        // Checks the mode and that exactly one controller runs: the walking controller when
        // walking is true, the space controller otherwise.
        void Is(Mode mode, bool walking) => Assert.True(mode == game.currentControlMode && game.s_firstPersonController.enabled == walking && game.s_FirstPersonControllerInSpace.enabled != walking);
        // F at the spawn point does not take the controls.
        Play.Run("key f");
        Is(Mode.FirstPerson_InsideShip, true);

        GoOut(game);
        Is(Mode.FirstPerson_OutsideShip, false);
        // Leaving the ship switches the mixer to the outside snapshot.
        Assert.Same(game.sfx.outSpaceSnapshot, AudioMixerSnapshot.current);

        // into the cockpit from space: F does not take the controls, the ship's volume takes the player back in
        player.position = new Vector3(0, 1, 6.5f);
        // In the cockpit, from space, F keeps the mode out of Ship. After 1.5 s the player is back
        // inside with the inside snapshot.
        Play.Run("key f");
        Assert.NotEqual(Mode.Ship, game.currentControlMode);
        Play.Run("wait 1.5");
        Is(Mode.FirstPerson_InsideShip, true);
        Assert.Same(game.sfx.insideShipSnapshot, AudioMixerSnapshot.current);

        // From inside, F at the same spot takes and then releases the controls. Dying while in
        // ship mode and respawning returns the player to first person with the player camera on.
        Play.Run("key f");
        Assert.Equal(Mode.Ship, game.currentControlMode);
        Play.Run("key f");
        Is(Mode.FirstPerson_InsideShip, true);
        Play.Run("key f");
        game.player.DamagePlayer(100);
        Play.Run("key space");
        Is(Mode.FirstPerson_InsideShip, true);
        Assert.True(game.s_firstPersonController.playerCamera.gameObject.activeSelf);

        // respawn from space
        GoOut(game);
        // Dying in space also respawns the player inside, within 0.05 of the origin.
        game.player.DamagePlayer(100);
        Play.Run("key space");
        Is(Mode.FirstPerson_InsideShip, true);
        Assert.True(Vector3.Distance(Vector3.zero, player.position) < 0.05f);
    }

    [Fact]
    public void VoidmiteTargets()
    {
        S_GeneralControl game = Play.Game();
        // Sets the thrusters' systemHealth to 0 before the spawn; from (-20, 1, 2) the mite then
        // targets the detector's weak point.
        S_PlayerShip.instance.thrusters.systemHealth = 0;
        M_Voidmite inside = Spawn(new Vector3(-20, 1, 2));
        Play.Run("wait 0.1");
        Assert.True(inside.currentChasingTarget.CompareTag("WeakPoint"));
        // the nearest alive one
        Assert.Equal("PlayerShip_WeakPoint_Detector", inside.currentChasingTarget.name);

        GoOut(game);
        // Spawned 3 units behind the player, who is now outside, this mite targets the player's
        // transform rather than a weak point.
        M_Voidmite outside = Spawn(game.s_firstPersonController.transform.position + new Vector3(0, 0.3f, -3));
        Play.Run("wait 0.1");
        Assert.Same(game.s_firstPersonController.transform, outside.currentChasingTarget);

        // a hit damages the player
        for (int i = 0; i < 150 && game.player.healthSystem.currentHealth == 100; i++) Play.Run("wait 0.02");
        // Polls every 0.02 s for up to 3 s until health drops from 100; the hit removes
        // voidmiteDamage, checked to whole units.
        Assert.Equal(100 - outside.voidmiteDamage, game.player.healthSystem.currentHealth, 0);
        Play.Run("wait 3");
        // After 3 s the mite spawned by the ship has also switched to chasing the player.
        Assert.Same(game.s_firstPersonController.transform, inside.currentChasingTarget);
    }

    [Fact]
    public void EndScreenAtExactlyVoidoliteNeeded()
    {
        S_Player player = Play.Game().player;
        GameObject window = Play.Find<S_EndScreen>("HUD_EndScreen").endScreenIndicator;
        // Starts two units short of voidoliteNeeded. The window is still closed after mining, and
        // one more collected voidolite opens it within 0.02 s.
        player.voidoliteUnits = player.voidoliteNeeded - 2;
        Play.Find<M_MineableResource>("Asteroid_Voidolite").Mine();
        Play.Run("wait 0.1");
        Assert.False(window.activeSelf);
        player.ObjectCollected(S_Player.CollectedObjectType.Voidolite);
        Play.Run("wait 0.02");
        Assert.True(window.activeSelf);
    }
}
