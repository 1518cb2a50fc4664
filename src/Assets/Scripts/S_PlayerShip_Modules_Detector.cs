/*
 * Runs the ship's detector module: health from 0 to 100, an on/off flag tied to a lever, and
 * screens plus a spinning dish that need ship electricity. DealDamage lowers health and clamps it
 * at 0; Repair raises it and clamps it at 100.
 */
using UnityEngine;

public class S_PlayerShip_Modules_Detector : MonoBehaviour
{
    public bool moduleEnabled = true;
    [Range(0, 100)]
    public float systemHealth = 100;

    public Transform dishAntenna;

    public GameObject canvasEnemyDetection;
    public GameObject canvasResourcesDetection;
    public S_Interactables_BasicLever moduleLever;
    public GameObject screenCanvas;
    public S_UI_Bar statusBar;
    public Transform weakPointTransform;
    void Start()
    {
        FindReferences();
        // Subscribed here and removed in OnDestroy. The NoNotify call syncs the lever with
        // moduleEnabled without firing this handler back.
        moduleLever.OnLeverStateChanged += LeverHasChanged;
        moduleLever.SetLeverStateNoNotify(moduleEnabled);


    }

    void FindReferences()
    {
        // Looked up by object name, so the scene must contain an object named exactly this.
        dishAntenna = GameObject.Find("PlayerShip_Detector_DishAntenna").transform;
    }

    public void Repair(float repairSpeed)
    {
        // repairSpeed is health per second. At 20 per second and 60 fps, each call adds about
        // 0.33.
        systemHealth += repairSpeed * Time.deltaTime;

        if(systemHealth > 100)
        {
            systemHealth = 100;
        }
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
    public void EnergyConditionsStateChages()
    {
    }

    public void DealDamage(float damage)
    {
        float previousHealth = systemHealth;

        systemHealth -= damage;

        if (systemHealth < 0)
        {
            systemHealth = 0;
            // Fires only when this hit takes health from above 0 to below 0; further hits on a
            // broken module just clamp.
            if (previousHealth > 0)
            {
                SystemBroke();
            }

        }
    }

    void SystemBroke()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Screens and the health bar need both electricity and the lever on, even at zero health;
        // only the antenna also needs health above zero.
        if(S_PlayerShip.instance.HasElectricity() && moduleEnabled)
        {
            statusBar.SetValue(systemHealth / 100f);
            screenCanvas.SetActive(true);
            canvasEnemyDetection.SetActive(true);
            canvasResourcesDetection.SetActive(true);

            if(systemHealth > 0)
            {
                PerformAntennaFunction();
                // If electricity and Enabled by the player
            }
        }
        else
        {
            screenCanvas.SetActive(false);
            canvasEnemyDetection.SetActive(false);
            canvasResourcesDetection.SetActive(false);
        }
    }

    void PerformAntennaFunction()
    {
        // Spins the dish 30 degrees per second about its own Z axis.
        dishAntenna.Rotate(Vector3.forward * Time.deltaTime * 30);
    }

}
