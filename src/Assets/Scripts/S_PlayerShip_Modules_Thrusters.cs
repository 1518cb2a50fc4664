/// <summary>
/// Adds nothing to the lever-switched module; S_ShipController moves the ship only while it is
/// ready.
/// </summary>
public class S_PlayerShip_Modules_Thrusters : S_PlayerShip_Module
{
}
