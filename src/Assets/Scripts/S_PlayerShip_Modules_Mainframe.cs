/*
 * An empty component that gives the ship's mainframe object a typed reference.
 */
using UnityEngine;

public class S_PlayerShip_Modules_Mainframe : MonoBehaviour
{
}
