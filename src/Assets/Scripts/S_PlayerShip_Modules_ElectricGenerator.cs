/// <summary>
/// Has electricity exactly when its module is ready: health above zero and switched on.
/// </summary>
public class S_PlayerShip_Modules_ElectricGenerator : S_PlayerShip_Module
{
    public bool HasElectricity()
    {
        return IsSystemReady();
    }
}
