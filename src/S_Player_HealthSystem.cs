/*
 * Keeps health and stamina values that regenerate over time and shows them on two UI bars. Each
 * frame Update sets the bars to the current-to-max ratios, then raises both values by their rates
 * and caps them at max. Damage lowers health but not below zero, and NuevoJuego refills both.
 */
using UnityEngine;

public class S_Player_HealthSystem : MonoBehaviour
{
    public float maxHealth = 100f;
    public float currentHealth = 100f;
    public float healthRestorationRate = 0.3f;

    public float maxStamina = 100f;
    public float currentStamina = 100f;
    public float staminaRestorationRate=0.5f;

    public S_UI_Bar healthBar;
    public S_UI_Bar staminaBar; 

    void Start()
    {
        
    }

    public void NuevoJuego()
    {
        currentHealth = maxHealth;
        currentStamina = maxStamina;
    }

    // Update is called once per frame
    void Update()
    {
        healthBar.SetValue(currentHealth/maxHealth);
        staminaBar.SetValue(currentStamina/ maxStamina);

        if (currentStamina < maxStamina) {
            // At 0.5 per second, stamina refills from 0 to 100 in 200 seconds; health at 0.3 per
            // second takes about 333.
            currentStamina += staminaRestorationRate * Time.deltaTime;

            if (currentStamina>maxStamina) {
                currentStamina= maxStamina;
            }
        }

        if (currentHealth<maxHealth)
        {
            currentHealth += healthRestorationRate * Time.deltaTime;
            if (currentHealth > maxHealth)
            {
                currentHealth = maxHealth;
            }
        }
    }

    public void Damage(float d)
    {
        currentHealth-= d;
        // Health is clamped at zero, so the bar ratio never goes negative.
        if (currentHealth < 0) { currentHealth= 0; }
    }
}
