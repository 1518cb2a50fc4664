using UnityEngine;

// A ship's module switched by its lever, as the detector is: the generator and the thrusters
public class S_PlayerShip_Module : MonoBehaviour
{
    public bool moduleEnabled = true;
    [Range(0, 100)]
    public float systemHealth = 100;

    public S_Interactables_BasicLever moduleLever;

    void Start()
    {
        moduleLever.OnLeverStateChanged += LeverHasChanged;
        moduleLever.SetLeverStateNoNotify(moduleEnabled);
    }

    void OnDestroy()
    {
        moduleLever.OnLeverStateChanged -= LeverHasChanged;
    }

    public void LeverHasChanged(bool state)
    {
        moduleEnabled = state;
    }

    public bool IsSystemReady()
    {
        return systemHealth > 0 && moduleEnabled;
    }

    public void DealDamage(float damage)
    {
        systemHealth -= damage;
        if (systemHealth < 0) { systemHealth = 0; }
    }
}
