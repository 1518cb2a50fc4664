/*
 * Holds the shared instance and the control mode, and switches the player between walking inside
 * the ship, floating in space and flying the ship. Location volumes report to
 * ColliderPlayerDetector. Reaching the ship or airlock volume from outside starts a single
 * coroutine, which waits for the space controller's transition before swapping the controllers
 * back. The cockpit volume toggles ship mode on an F press. PlayerIsOutsideTheShipSomehow makes
 * the opposite swap, and a respawn sets the mode back to inside.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class S_GeneralControl : MonoBehaviour
{
    public static S_GeneralControl instance;

    public BRIDAVAN_FirstPersonControllerRigidbody s_firstPersonController;
    public BRIDAVAN_FirstPersonControllerRigidbodyInSpace s_FirstPersonControllerInSpace;
    public S_ShipController s_ShipController;
    public S_Player player;
    public S_SFX sfx;

    public enum CurrentControlMode { FirstPerson_InsideShip, FirstPerson_OutsideShip, Ship }
    public CurrentControlMode currentControlMode;

    Coroutine returningInsideShip;

    void Awake()
    {
        // Set in Awake so that scripts reading instance in their Start find it.
        instance = this;
        S_Player.OnAliveStatusChanged += AliveStatusChanged;
    }

    void OnDestroy()
    {
        S_Player.OnAliveStatusChanged -= AliveStatusChanged;
    }

    void AliveStatusChanged(bool isAlive)
    {
        // the player respawns inside the ship
        if (isAlive)
        {
            // The return sound plays only when respawning from outside; the mode becomes inside in
            // every case.
            if (currentControlMode == CurrentControlMode.FirstPerson_OutsideShip) { sfx.ReturnToShip(); }
            currentControlMode = CurrentControlMode.FirstPerson_InsideShip;
        }
    }

    public void PlayerIsOutsideTheShipSomehow()
    {
        // Acts only from inside, so repeated calls while outside or flying change nothing.
        if (currentControlMode != CurrentControlMode.FirstPerson_InsideShip) return;

        s_firstPersonController.enabled = false;
        s_FirstPersonControllerInSpace.enabled = true;
        s_FirstPersonControllerInSpace.InitializeController();
        currentControlMode = CurrentControlMode.FirstPerson_OutsideShip;
        sfx.GoOutSpace();
    }

    public void ColliderPlayerDetector(S_PlayerShip_ColliderDetector.ColliderType type)
    {
        switch (type)
        {
            case S_PlayerShip_ColliderDetector.ColliderType.InsideShip:
            case S_PlayerShip_ColliderDetector.ColliderType.VoidChamber:
                // The null check keeps a single return running while the volumes keep reporting.
                if (currentControlMode == CurrentControlMode.FirstPerson_OutsideShip && returningInsideShip == null)
                {
                    returningInsideShip = StartCoroutine(Coroutine_ReturnInsideShip());
                }
                break;

            case S_PlayerShip_ColliderDetector.ColliderType.Cockpit:
                // Only a press this frame toggles, so holding F does not flip the mode every
                // frame.
                if (!Keyboard.current.fKey.wasPressedThisFrame) break;

                if (currentControlMode == CurrentControlMode.FirstPerson_InsideShip)
                {
                    s_firstPersonController.SetControlMode_Ship();
                    currentControlMode = CurrentControlMode.Ship;
                }
                else if (currentControlMode == CurrentControlMode.Ship)
                {
                    s_firstPersonController.SetControlMode_PlayerInsideShip();
                    currentControlMode = CurrentControlMode.FirstPerson_InsideShip;
                }
                break;
        }
    }

    IEnumerator Coroutine_ReturnInsideShip()
    {
        s_FirstPersonControllerInSpace.TransitionToControllersInsideShip();
        while (!s_FirstPersonControllerInSpace.transitionToInsideReady) { yield return null; }

        s_FirstPersonControllerInSpace.enabled = false;
        s_firstPersonController.enabled = true;
        s_firstPersonController.SetControlMode_PlayerInsideShip();
        currentControlMode = CurrentControlMode.FirstPerson_InsideShip;
        sfx.ReturnToShip();
        // Cleared last so that a later trip outside can start a new return.
        returningInsideShip = null;
    }
}
