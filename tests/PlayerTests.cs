using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class PlayerTests
{
    static S_PlayerShip Ship => S_PlayerShip.instance;
    static S_PlayerInteractor Interactor(S_GeneralControl game) => game.player.GetComponent<S_PlayerInteractor>();

    [Fact]
    public void MainMenu()
    {
        Host.Start(0);
        S_MainMenu menu = Host.FindMenu();
        Host.Run("wait 1");
        // One second into the first two-second fade, the alpha sits near the middle.
        Assert.InRange(menu.blackoutCanvasGroup.alpha, 0.4f, 0.6f);
        Assert.Equal(0, menu.cameraPositionIndex);
        Assert.True(Vector3.Distance(menu.cameraPositions[0].position, menu.cameraTransform.position) < 0.01f);

        // 2 s fade out, 4 s shown, 2 s fade in, then the next position
        Host.Run("wait 7.2");
        // 1 + 7.2 = 8.2 s, just past the 2 + 4 + 2 = 8 s cycle, so the second position is active
        // and the blackout nearly opaque again.
        Assert.Equal(1, menu.cameraPositionIndex);
        Assert.True(Vector3.Distance(menu.cameraPositions[1].position, menu.cameraTransform.position) < 0.01f);
        Assert.True(menu.blackoutCanvasGroup.alpha > 0.9f);

        // Cleared first, so the assertion sees only what this button opens.
        Application.lastOpenedURL = null;
        Host.Run("button Button_Zenvovo_Github");
        Assert.Equal("https://github.com/developer-example", Application.lastOpenedURL);

        Host.Run("button PlayGame");
        // The scene change is delayed. It is still scene 0 right after the click and scene 1 half
        // a second later.
        Assert.Equal(0, Engine.currentScene);
        Host.Run("wait 0.5");
        Assert.Equal(1, Engine.currentScene);
        Assert.Equal(S_GeneralControl.CurrentControlMode.FirstPerson_InsideShip, S_GeneralControl.instance.currentControlMode);
    }

    [Fact]
    public void Walking()
    {
        S_GeneralControl game = Play.Game();
        Transform body = game.s_firstPersonController.transform;
        Play.Run("key w 0.5");
        float walked = body.position.z;
        // Half a second of walking covers about 2 units along +z, roughly 4 per second. x stays on
        // the axis.
        Assert.InRange(walked, 1.8f, 2.6f);
        Assert.InRange(body.position.x, -0.05f, 0.05f);

        Play.Run("key shift+w 0.5");
        // A 0.5 s sprint must beat 1.8 times the walk, e.g. more than 3.6 if the walk covered 2.
        Assert.True(body.position.z - walked > 1.8f * walked);

        // the mouse turns the body 90 degrees: W now goes +x, D goes -z
        Play.Run("look 45 0");
        // A horizontal look of 45 turns the body 90 degrees, so forward becomes +x.
        Assert.True(Vector3.Distance(Vector3.right, body.forward) < 0.01f);
        Vector3 before = body.position;
        Play.Run("key w 0.4");
        // More than 1.2 in 0.4 s, below the 1.6 the walking rate above would give.
        Assert.True(body.position.x - before.x > 1.2f);
        before = body.position;
        Play.Run("key d 0.4");
        Assert.True(before.z - body.position.z > 1.2f);

        Play.Run("key space 0.1");
        // 0.1 s of jumping already lifts the body above 0.2. One second later it is back on the
        // floor at y 0.
        Assert.True(body.position.y > 0.2f);
        Play.Run("wait 1");
        Assert.InRange(body.position.y, -0.02f, 0.02f);
        Assert.True(game.s_firstPersonController.isGrounded);
        // Escape is not bound. The host answers with a message instead of throwing.
        Assert.StartsWith("unknown key", Host.Run("key escape"));

        // tilted with the ship's gravity, the mouse turns the body about its own up
        game.s_ShipController.playerShipModel.transform.rotation = Quaternion.Euler(0, 0, 30);
        // One second lets the body align with the tilted gravity before its up is sampled.
        Play.Run("wait 1");
        Vector3 up = body.up;
        Play.Run("look 45 0");
        // If the body's up is unchanged, the turn was about its own up, not world up.
        Assert.True(Vector3.Distance(up, body.up) < 0.01f);
    }

    [Fact]
    public void OutAndBack()
    {
        S_GeneralControl game = Play.Game();
        Transform body = game.s_firstPersonController.transform;
        // facing the cockpit from x = 0 points the body to +z again: S walks straight to -z
        Play.Run("key s 0.7", "face PlayerShip_Lever_VoidChamberInsideShip", "key f", "face PlayerShip_Volume_Cockpit", "key s 0.6",
            "face PlayerShip_Lever_VoidChamberGoOutside", "key f", "face PlayerShip_Volume_Cockpit", "wait 0.5");
        // Both void chamber levers are on, and the outer right door has slid open past x 2.
        Assert.True(Ship.voidChamber.leverInsideShip.leverCurrentState);
        Assert.True(Ship.voidChamber.leverOutsideShip.leverCurrentState);
        Assert.True(Play.Find<Transform>("PlayerShip_Door_OutsideShip_Right").localPosition.x > 2);

        // 2.3 s backwards carries the body more than 15 from the ship's centre, which switches to
        // space mode.
        Play.Run("key s 2.3");
        Assert.True(Vector3.Distance(body.position, game.s_ShipController.centerOfTheShip.position) > 15);
        Assert.Equal(S_GeneralControl.CurrentControlMode.FirstPerson_OutsideShip, game.currentControlMode);
        Assert.True(game.s_FirstPersonControllerInSpace.enabled);
        Assert.False(game.s_firstPersonController.enabled);
        // The mixer snapshot follows the control mode.
        Assert.Same(game.sfx.outSpaceSnapshot, AudioMixerSnapshot.current);

        // the outer door has shut: thrust right past its parts, then forward into the void chamber
        Play.Run("key d 0.6", "wait 2");
        Assert.InRange(body.position.x, 1.8f, 2.8f);
        // The outer door is shut again: its right part is back under local x 0.6.
        Assert.True(Play.Find<Transform>("PlayerShip_Door_OutsideShip_Right").localPosition.x < 0.6f);
        Play.Run("key w 3.3", "wait 1");
        Assert.Equal(S_GeneralControl.CurrentControlMode.FirstPerson_InsideShip, game.currentControlMode);
        Assert.True(game.s_firstPersonController.enabled);
        Assert.False(game.s_FirstPersonControllerInSpace.enabled);
        Assert.Same(game.sfx.insideShipSnapshot, AudioMixerSnapshot.current);
        // Back inside, the walking controller puts the body on the floor at y 0.
        Assert.InRange(body.position.y, -0.05f, 0.05f);
    }

    [Fact]
    public void Tools()
    {
        S_GeneralControl game = Play.Game();
        S_Player_WeaponSystem tools = game.player.weaponSystem;
        UnityEngine.UI.Image[] images = Play.Find<S_Player_UI_WeaponSystem>("HUD_Tools").selectionImageOfTools;
        // Only the selected tool has both its HUD highlight and its animator object shown. The
        // other two are hidden.
        void AssertTool(int index)
        {
            Assert.Equal(index, tools.currentWeaponToolIndex);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(i == index, images[i].enabled);
                Assert.Equal(i == index, tools.animatorObjects[i].activeSelf);
            }
        }
        AssertTool(0);
        Play.Run("key 2");
        AssertTool(1);
        Play.Run("key 3");
        AssertTool(2);
        // Scrolling wraps: up from the third tool gives the first, and down from the first gives
        // the third.
        Play.Run("scroll up");
        AssertTool(0);
        Play.Run("scroll down");
        AssertTool(2);
        Play.Run("key 1");
        AssertTool(0);

        // Walks to the cockpit and takes the controls.
        Play.Run("key w 1.3", "key f");
        Assert.Equal(S_GeneralControl.CurrentControlMode.Ship, game.currentControlMode);
        // In ship mode, tool keys, scrolling and clicks do nothing: index 0, no stamina spent, no
        // animation.
        Play.Run("key 2", "scroll up", "click");
        Assert.Equal(0, tools.currentWeaponToolIndex);
        Assert.Equal(100, game.player.healthSystem.currentStamina);
        Assert.Null(tools.weaponAnimator.state);
    }

    [Fact]
    public void Bat()
    {
        S_GeneralControl game = Play.Game();
        Play.Find<S_EnemySpawner>("EnemySpawner").ForceSpawn();
        M_Voidmite mite = Play.Find<M_Voidmite>("Voidmite(Clone)");
        // Placed just in front of the camera so the swing reaches it.
        mite.transform.position = new Vector3(0, 1.4f, 1.1f);
        Play.Run("click", "wait 0.1");
        // One swing takes 35 of the voidmite's 100.
        Assert.Equal(65, mite.myHealth);
        Assert.Equal("WeaponAttack", game.player.weaponSystem.weaponAnimator.state);
        // one swing costs staminaConsumedPerAttack whole, less what regenerates after it
        Assert.InRange(game.player.healthSystem.currentStamina, 90f, 90.1f);

        // Half a second lets the first swing finish. Then the detector's weak point goes from its
        // starting 20 to 0, since 20 − 35 stops at 0.
        Play.Run("wait 0.5", "face PlayerShip_WeakPoint_Detector", "click", "wait 0.1");
        Assert.Equal(0, Ship.detector.systemHealth);
        // A hit on a ship part plays the metal clip on the shared 3D source.
        Assert.Equal("BatHitsMetal", game.sfx.generalAudioSource3D.lastPlayed.name);
    }

    [Fact]
    public void Debris()
    {
        S_GeneralControl game = Play.Game();
        // Faced again after walking, because closing in changes the angle.
        Play.Run("face SpaceDebris", "key w 2.2", "face SpaceDebris");
        Assert.Equal(Interactor(game).lookingAt_CollectableDebris, Interactor(game).interactorDialog.text);
        Play.Run("key f");
        Assert.Equal(1, game.player.spaceDebrisUnits);
        // Collecting destroys the debris object.
        Assert.Null(GameObject.Find("SpaceDebris"));
    }

    [Fact]
    public void Mining()
    {
        S_GeneralControl game = Play.Game();
        S_PlayerInteractor interactor = Interactor(game);
        // Tool 1 is the bat, so holding the click on ore swings instead of drilling, and the
        // prompt asks for the drill.
        Play.Run("face Asteroid_Oil", "key w 2.2", "face Asteroid_Oil", "click 1");
        Assert.Equal(interactor.lookingAt_MineableResourceButDontHaveTheDrill, interactor.interactorDialog.text);
        // the bat's one swing, no drilling
        Assert.InRange(game.player.healthSystem.currentStamina, 90f, 91f);

        // the asteroid drifts: the player aims again before each hold and steps closer before the last
        Play.Run("key 2", "face Asteroid_Oil", "click 2.5");
        Assert.Equal(0, game.player.oilUnits);
        // 2.5 s of drilling fills about half the bar and gives no unit yet.
        Assert.InRange(interactor.mininingBar.rectTransform.localScale.x, 0.45f, 0.55f);
        Play.Run("face Asteroid_Oil", "key w 0.3", "face Asteroid_Oil", "click 5.1");
        Assert.Equal(1, game.player.oilUnits);
        Assert.Null(GameObject.Find("Asteroid_Oil"));
        // Mining destroys the asteroid and leaves an oil particle effect.
        Assert.NotNull(GameObject.Find("Particles_Oil(Clone)"));
        Assert.Equal("AsteroidDestroyed", game.sfx.generalAudioSource3D.lastPlayed.name);
        Assert.InRange(game.player.healthSystem.currentStamina, 50, 60);
    }

    [Fact]
    public void OilStation()
    {
        S_GeneralControl game = Play.Game();
        S_PlayerShip_Modules_OilStation station = Ship.oilStation;
        game.player.oilUnits = 1;
        Play.Run("face PlayerShip_OilStation_Deposit");
        Assert.Equal(Interactor(game).lookingAt_OilDeposit, Interactor(game).interactorDialog.text);
        // 14 s after the deposit, the oil is still raw and the machine loop plays. By 15.2 s it is
        // one drinkable unit and the loop has stopped.
        Play.Run("key f", "wait 14");
        Assert.Equal(0, game.player.oilUnits);
        Assert.Equal(1, station.rawOilMinerals);
        Assert.Equal(0, station.oilToConsume);
        Assert.True(station.oilStationAudioSourceMachineLoop.isPlaying);
        Play.Run("wait 1.2");
        Assert.Equal(0, station.rawOilMinerals);
        Assert.Equal(1, station.oilToConsume);
        Assert.False(station.oilStationAudioSourceMachineLoop.isPlaying);

        game.player.healthSystem.currentStamina = 50;
        Play.Run("face PlayerShip_OilStation_DrinkingPoint");
        Assert.Equal(Interactor(game).lookingAt_OilDepositDrink, Interactor(game).interactorDialog.text);
        Play.Run("key f");
        Assert.Equal(0, station.oilToConsume);
        // The drink takes 50 to 80. The half unit above allows for regeneration.
        Assert.InRange(game.player.healthSystem.currentStamina, 80, 80.5f);
        Assert.Equal("OilSlurping", station.oilStationAudioSourceGeneral.lastPlayed.name);
    }

    [Fact]
    public void Generator()
    {
        S_GeneralControl game = Play.Game();
        game.player.energyUnits = 2;
        Play.Run("face PlayerShip_Generator_EnergyDeposit");
        Assert.Equal(Interactor(game).lookingAt_EnergyDeposit, Interactor(game).interactorDialog.text);
        Play.Run("key f");
        // One energy unit adds 10, so the generator's starting 50 becomes 60, and one of the two
        // units is spent.
        Assert.Equal(60, Ship.electricGenerator.systemHealth);
        Assert.Equal(1, game.player.energyUnits);
    }

    [Fact]
    public void Repair()
    {
        S_GeneralControl game = Play.Game();
        game.player.spaceDebrisUnits = 1;
        Play.Run("key 3", "face PlayerShip_WeakPoint_Detector");
        Assert.Equal(Interactor(game).lookingAt_RepairTarget_DetectorPressMouseToRepair, Interactor(game).interactorDialog.text);
        Play.Run("click 1");
        // One second of welding with the third tool raises the detector from 20 to about 40.
        Assert.InRange(Ship.detector.systemHealth, 39, 41);
        Assert.Equal(0, game.player.spaceDebrisUnits);
        // The debris unit leaves the inventory at the first use. What remains of it is kept in
        // remainingDebrisToUse, still above 80 after one second.
        Assert.True(game.player.remainingDebrisToUse > 80);
        // Welding costs stamina: about 5 in one second, after regeneration.
        Assert.InRange(game.player.healthSystem.currentStamina, 94, 96);
    }

    [Fact]
    public void InteractorPrompts()
    {
        S_GeneralControl game = Play.Game();
        S_PlayerInteractor i = Interactor(game);
        // Runs the commands and returns the prompt they leave.
        string Prompt(params string[] commands) { Play.Run(commands); return i.interactorDialog.text; }
        Assert.Equal(i.lookingAt_OilDepositButDontHaveOil, Prompt("face PlayerShip_OilStation_Deposit"));
        Assert.Equal(i.lookingAt_OilDepositOilIsntReady, Prompt("face PlayerShip_OilStation_DrinkingPoint"));
        Assert.Equal(i.lookingAt_EnergyDepositButDontHaveEnergy, Prompt("face PlayerShip_Generator_EnergyDeposit"));
        Assert.Equal(i.lookingAt_RepairTarget_DontHaveDebrisToRepair, Prompt("face PlayerShip_WeakPoint_Detector"));
        game.player.spaceDebrisUnits = 1;
        // With debris in hand but the bat still selected, the prompt asks for the welding tool.
        // The wait only lets it refresh.
        Assert.Equal(i.lookingAt_RepairTarget_DontHaveWeildingMachine, Prompt("wait 0.1"));
        Ship.detector.systemHealth = 100;
        // The third tool on a part at 100 reports nothing to repair.
        Assert.Equal(i.lookingAt_RepairTarget_ThisModuloIsInPerfectState, Prompt("key 3"));
        // F with nothing to give changes nothing
        Play.Run("face PlayerShip_OilStation_Deposit", "key f", "face PlayerShip_Generator_EnergyDeposit", "key f");
        Assert.Equal(0, Ship.oilStation.rawOilMinerals);
        Assert.Equal(0, game.player.oilUnits);
        Assert.Equal(50, Ship.electricGenerator.systemHealth);
    }

    [Fact]
    public void StaminaLimits()
    {
        S_Player player = Play.Game().player;
        S_Player_HealthSystem health = player.healthSystem;
        health.currentStamina = 9.9f;
        // 10 is the threshold for drilling, repairing and HasStamina(10): 9.9 fails, 10 passes.
        Assert.False(player.CanDrill() || player.CanRepair() || player.HasStamina(10));
        health.currentStamina = 10;
        Assert.True(player.CanDrill() && player.CanRepair() && player.HasStamina(10));
        // Overspending stops at 0 instead of going negative.
        player.ConsumeStamina(1000);
        Assert.Equal(0, health.currentStamina);

        // the oil drink gives 30 but never past the maximum
        health.currentStamina = 90;
        Ship.oilStation.oilToConsume = 1;
        Play.Run("face PlayerShip_OilStation_DrinkingPoint", "key f");
        // 90 + 30 = 120, held to maxStamina.
        Assert.Equal(health.maxStamina, health.currentStamina);
    }

    [Fact]
    public void GeneratorCappedAt100()
    {
        S_GeneralControl game = Play.Game();
        game.player.energyUnits = 2;
        Ship.electricGenerator.systemHealth = 95;
        Play.Run("face PlayerShip_Generator_EnergyDeposit", "key f");
        // 95 + 10 is held to 100, and the unit is still spent: two become one.
        Assert.Equal(100, Ship.electricGenerator.systemHealth);
        Assert.Equal(1, game.player.energyUnits);
        // full: the unit is kept
        Play.Run("key f");
        Assert.Equal(100, Ship.electricGenerator.systemHealth);
        Assert.Equal(1, game.player.energyUnits);
    }
}
