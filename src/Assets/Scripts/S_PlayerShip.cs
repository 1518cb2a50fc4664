/*
 * Acts as a scene-wide singleton holding the ship's module components and sets their starting
 * state. It builds the list of enemy targets from the first three weak-point transforms, and each
 * LateUpdate it copies the pose of the ship moved by the ship controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_PlayerShip : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts reach the modules through it, so it is only valid after this
    /// Awake has run.
    /// </summary>
    public static S_PlayerShip instance;
    public S_PlayerShip_Modules_ElectricGenerator electricGenerator;
    public S_PlayerShip_Modules_Detector detector;
    public S_PlayerShip_Modules_VoidChamber voidChamber;
    public S_PlayerShip_Modules_OilStation oilStation;
    public S_PlayerShip_Modules_RechargeStation rechargeStation;
    public S_PlayerShip_Modules_Thrusters thrusters;
    public S_PlayerShip_Modules_Mainframe mainframe;

    public List<Transform> weakPointTargets;
    public List<IEnemyTarget> enemyTargets;
    public IEnemyTarget playerEnemyTarget;

    void Awake()
    {
        instance = this;
        // Needs S_GeneralControl.instance to be assigned before this Awake.
        playerEnemyTarget = S_GeneralControl.instance.s_FirstPersonControllerInSpace;
        enemyTargets = new List<IEnemyTarget>();
        // weakPointTargets needs at least three entries. An entry without an IEnemyTarget
        // component adds null to the list.
        enemyTargets.Add(weakPointTargets[0].GetComponent<IEnemyTarget>());
        enemyTargets.Add(weakPointTargets[1].GetComponent<IEnemyTarget>());
        enemyTargets.Add(weakPointTargets[2].GetComponent<IEnemyTarget>());


        NewGameState();
    }

    /// <summary>
    /// Starting state: generator on at 50 health, detector and thrusters switched off at 20 health.
    /// </summary>
    public void NewGameState()
    {
        electricGenerator.moduleEnabled = true;
        electricGenerator.systemHealth = 50;
        detector.moduleEnabled = false;
        detector.systemHealth = 20;
        thrusters.moduleEnabled = false;
        thrusters.systemHealth = 20;
    }

    void LateUpdate()
    {
        // Done in LateUpdate so the copy uses the ship's pose after this frame's Update has moved
        // it.
        this.transform.position = S_GeneralControl.instance.s_ShipController.playerShip.transform.position;
        this.transform.rotation = S_GeneralControl.instance.s_ShipController.playerShip.transform.rotation;
    }

    public bool HasElectricity()
    {
        return electricGenerator.HasElectricity();
    }
}
