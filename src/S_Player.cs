/*
 * Holds the player's alive state, collected resource counts and HUD text, and passes health and
 * stamina calls on to S_Player_HealthSystem. Start zeroes the counters and respawns, and Update
 * copies the counts to the HUD each frame, deals 20 damage on X and respawns on Space while dead.
 * RespawnPlayer refills health, informs the void chamber, switches to the walking controller
 * inside the ship and places the body at the recharge station. OnAliveStatusChanged is raised on
 * respawn and on death.
 */
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

public class S_Player : MonoBehaviour
{
    public S_Player_WeaponSystem weaponSystem;
    public S_Player_HealthSystem healthSystem;

    public Transform playerTransform;

    public bool isAlive=true;
    /// <summary>
    /// Units of remainingDebrisToUse spent per second; one debris unit yields 100, lasting about
    /// 6.7 seconds at 15.
    /// </summary>
    public float debrisConsumeRate=15;
    public int voidoliteNeeded = 20;

    public int oilUnits;
    public int energyUnits;
    public int spaceDebrisUnits;
    public float remainingDebrisToUse;
    public int voidoliteUnits;

    public TMP_Text text_Oil;
    public TMP_Text text_Energy;
    public TMP_Text text_Debris;
    public S_UI_Bar voidoliteBar;

    public delegate void AliveStatusChanged(bool state);
    /// <summary>
    /// Static, so subscribers outlive any instance unless they unsubscribe.
    /// </summary>
    public static event AliveStatusChanged OnAliveStatusChanged;

    public enum CollectedObjectType
    {
        Oil, Energy, SpaceDebris, Voidolite
    }

    void Start()
    {
        // Needs S_GeneralControl.instance and its first-person controller ready before this Start.
        playerTransform = S_GeneralControl.instance.s_firstPersonController.transform;
        oilUnits = 0;
        energyUnits = 0;
        remainingDebrisToUse = 0;
        spaceDebrisUnits = 0;
        voidoliteUnits = 0;
        RespawnPlayer();
    }

    private void Update()
    {
        text_Oil.text = oilUnits.ToString();
        text_Energy.text = energyUnits.ToString();
        text_Debris.text = spaceDebrisUnits.ToString();
        // Fill ratio of collected to needed, for example 5 of 20 gives 0.25; the cast avoids
        // integer division, which would give 0.
        voidoliteBar.SetValue((float)voidoliteUnits/ voidoliteNeeded);


        if (Keyboard.current.xKey.wasPressedThisFrame)
        {
            DamagePlayer(20);
        }

        if (isAlive==false)
        {
            if (Keyboard.current.spaceKey.wasPressedThisFrame)
            {
                RespawnPlayer();
            }
        }
    }

    public void ObjectCollected(CollectedObjectType type)
    {
        switch (type)
        {
            case CollectedObjectType.Oil:
                oilUnits += 1;
                break;
            case CollectedObjectType.Energy:
                energyUnits += 1;
                break;
            case CollectedObjectType.SpaceDebris:
                spaceDebrisUnits += 1;
                break;
            case CollectedObjectType.Voidolite:
                voidoliteUnits += 1;
                break;

        }
    }

    public void RespawnPlayer()
    {
        isAlive=true;
        healthSystem.NuevoJuego();
        S_PlayerShip.instance.voidChamber.PlayerRespawn();


        S_GeneralControl.instance.s_firstPersonController.enabled = true;
        S_GeneralControl.instance.s_FirstPersonControllerInSpace.enabled = false;


        // SetControlMode_PlayerInsideShip first snaps the body onto the floor plane, then the next
        // lines place and face it at the respawn point.
        S_GeneralControl.instance.s_firstPersonController.SetControlMode_PlayerInsideShip();
        playerTransform.position = S_PlayerShip.instance.rechargeStation.respawnOriginTransform.position;
        playerTransform.forward = S_PlayerShip.instance.rechargeStation.respawnOriginTransform.forward;

        // The null check covers the case of no subscribers.
        if (OnAliveStatusChanged != null)
        {
            OnAliveStatusChanged(isAlive);
        }
    }


    public void Repairing()
    {
        // Each call while repairing burns from a 100-unit buffer; an empty buffer takes one debris
        // unit and refills, and with no debris it stays at 0.
        if (remainingDebrisToUse <= 0)
        {
            if (spaceDebrisUnits > 0)
            {
                spaceDebrisUnits -= 1;
                remainingDebrisToUse = 100;
            }

        } else
        {
           
            remainingDebrisToUse = remainingDebrisToUse - (debrisConsumeRate * Time.deltaTime);
        }
    }




    // Métodos para manejar la lógica de negocio
    public bool CanRepair() => healthSystem.currentStamina >= 10;
    public bool CanDrill() => healthSystem.currentStamina >= 10;
    public bool HasStamina(float amount) => healthSystem.currentStamina >= amount;
    public void ConsumeStamina(float amount)
    {
        // The amount is a per-second rate, for example 20 over a 0.02 s frame removes 0.4, while
        // HasStamina compares the unscaled amount.
        healthSystem.currentStamina -= amount*Time.deltaTime;
        if (healthSystem.currentStamina < 0) healthSystem.currentStamina= 0;
    }

    public void StaminaRestoreOilDrink()
    {
        // A flat 30, capped at maxStamina.
        healthSystem.currentStamina += 30f;
        if (healthSystem.currentStamina>healthSystem.maxStamina) { healthSystem.currentStamina = healthSystem.maxStamina; };
    }

    public void DamagePlayer(float damage)
    {
        healthSystem.Damage(damage);
        // The isAlive check makes PlayerDead and its event fire once per life, however much more
        // damage arrives.
        if (healthSystem.currentHealth<=0&&isAlive==true)
        {
            PlayerDead();
        }
    }


    public void PlayerDead()
    {
        // Only the flag changes here; the flight and walking controllers read isAlive themselves
        // to stop input.
        isAlive = false;

        if (OnAliveStatusChanged != null)
        {
            OnAliveStatusChanged(isAlive);
        }
    }

}
