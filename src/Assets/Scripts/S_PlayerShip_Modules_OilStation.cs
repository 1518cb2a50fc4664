/*
 * Turns raw oil handed in by the player into drinkable oil over time. While raw oil remains and
 * ready oil is below maxOilProduction, Update advances a timer and every processTime seconds
 * converts one raw unit into one ready unit, which DrinkOil spends to restore the player's
 * stamina. During production the machine loop plays, the needle tracks progress and the station
 * shakes. When production stops, the needle resets and a finish sound plays once.
 */
using UnityEngine;
using UnityEngine.UI;
public class S_PlayerShip_Modules_OilStation : MonoBehaviour
{
    public int rawOilMinerals = 0;
    /// <summary>
    /// Seconds needed to turn one raw unit into one ready unit.
    /// </summary>
    public float processTime = 15;
    public float cooldownOilProcess;
    /// <summary>
    /// Cap on ready oil. With 1, production pauses after one unit until it is drunk, and any
    /// further raw oil waits.
    /// </summary>
    public int maxOilProduction = 1;
    public int oilToConsume = 0;

    public Transform oilStationTransform;
    Vector3 oilStationLocalPosition;

    bool producing;
    public Transform productionChargeNeedle;
    Vector3 productionChargeNeedleRotation;

    public AudioSource oilStationAudioSourceMachineLoop;
    public AudioClip clip_OilStationFinished;
    public AudioSource oilStationAudioSourceGeneral;
    public AudioClip clip_OilStationOilSlurping;
    public S_UI_Bar oilToConsumeBar;
    // Start is called before the first frame update
    void Start()
    {
        oilToConsumeBar.SetValue(0);
        productionChargeNeedle = GameObject.Find("PlayerShip_OilStation_ChargeNeedle").transform;
        productionChargeNeedleRotation = Vector3.zero;
        oilStationAudioSourceMachineLoop.Stop();
        oilStationLocalPosition = oilStationTransform.localPosition;

    }

    // Update is called once per frame
    void Update()
    {
        if(rawOilMinerals > 0)
        {
            if(oilToConsume < maxOilProduction)
            {
                Producing();
                cooldownOilProcess += Time.deltaTime;
                // With processTime 15, just over 15 seconds of production converts one unit and
                // resets the timer. When production pauses, the timer is not reset, so partial
                // progress is kept.
                if(cooldownOilProcess > processTime)
                {
                    cooldownOilProcess = 0;
                    rawOilMinerals--;
                    oilToConsume++;
                }
            }
            else
            {
                producing = false;
            }
        }
        else
        {
            producing = false;
        }

        
        // The loop still playing while production has stopped marks the first idle frame. Stop
        // then makes this block run once per stop.
        if(oilStationAudioSourceMachineLoop.isPlaying && !producing)
        {
            productionChargeNeedleRotation = Vector3.zero;
            productionChargeNeedle.localEulerAngles = productionChargeNeedleRotation;
            oilStationAudioSourceGeneral.PlayOneShot(clip_OilStationFinished);
            oilStationAudioSourceMachineLoop.Stop();
        }

        // The float cast avoids integer division: 1 ready out of a max of 1 fills the bar.
        oilToConsumeBar.SetValue((float)oilToConsume / maxOilProduction);

    }

    void Producing()
    {
        if (!oilStationAudioSourceMachineLoop.isPlaying)
        {
            oilStationAudioSourceMachineLoop.Play();
        }

        producing = true;
        // Needle angle grows from 0 to 180 degrees around X as the timer fills; halfway through
        // processTime gives 90.
        productionChargeNeedleRotation.x = 180 * cooldownOilProcess / processTime;
        productionChargeNeedle.localEulerAngles = productionChargeNeedleRotation;
        // Each production frame offsets the station by a random amount of up to 0.005 from its
        // stored position, which makes it shake.
        oilStationTransform.localPosition = oilStationLocalPosition + 0.005f * Random.insideUnitSphere;
    }

    public void AddOil()
    {
        S_GeneralControl.instance.player.oilUnits -= 1;
        rawOilMinerals += 1;
    }

    public void DrinkOil()
    {
        // Drinking with no ready oil does nothing and plays no sound.
        if(oilToConsume > 0)
        {
            oilStationAudioSourceGeneral.PlayOneShot(clip_OilStationOilSlurping);
            oilToConsume -= 1;
            S_GeneralControl.instance.player.StaminaRestoreOilDrink();
        }
        
    }
}
