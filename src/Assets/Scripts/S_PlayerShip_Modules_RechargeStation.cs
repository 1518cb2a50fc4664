using UnityEngine;

public class S_PlayerShip_Modules_RechargeStation : MonoBehaviour
{
    // Where the player appears on a new game and on respawn
    public Transform respawnOriginTransform;
}
