/*
 * Subscribes each door's SetDoorState to its own lever's change event, so each lever drives only
 * its own door, and removes both handlers on destroy.
 */
using UnityEngine;

// The airlock: each lever opens and closes its door
public class S_PlayerShip_Modules_VoidChamber : MonoBehaviour
{
    public S_Interactables_BasicLever leverInsideShip;
    public S_Interactables_BasicLever leverOutsideShip;
    public S_PlayerShip_Door doorInsideShip;
    public S_PlayerShip_Door doorOutsideShip;

    void Start()
    {
        leverInsideShip.OnLeverStateChanged += doorInsideShip.SetDoorState;
        leverOutsideShip.OnLeverStateChanged += doorOutsideShip.SetDoorState;
    }

    void OnDestroy()
    {
        leverInsideShip.OnLeverStateChanged -= doorInsideShip.SetDoorState;
        leverOutsideShip.OnLeverStateChanged -= doorOutsideShip.SetDoorState;
    }

    public void PlayerRespawn()
    {
        // On respawn both doors are forced shut first, then both levers are set to off to match
        // them.
        doorInsideShip.ForceDoorState(false);
        doorOutsideShip.ForceDoorState(false);
        leverInsideShip.SetLeverStateNoNotify(false);
        leverOutsideShip.SetLeverStateNoNotify(false);
    }
}
