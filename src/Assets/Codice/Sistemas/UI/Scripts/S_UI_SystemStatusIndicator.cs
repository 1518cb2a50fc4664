/*
 * Each frame, colours three status images from the player ship's generator, thrusters and
 * detector, using enabledColor when IsSystemReady returns true and disabledColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_UI_SystemStatusIndicator : MonoBehaviour
{
    public Image imageGenerator;
    public Image imageThruster;
    public Image imageDetector;

    public Color enabledColor;
    public Color disabledColor;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Dereferences S_PlayerShip.instance every frame, so the ship singleton must be set before
        // this component updates.
        if (S_PlayerShip.instance.electricGenerator.IsSystemReady()) { imageGenerator.color = enabledColor; }
        else { imageGenerator.color = disabledColor; }

        if (S_PlayerShip.instance.thrusters.IsSystemReady()) { imageThruster.color = enabledColor; }
        else { imageThruster.color = disabledColor; }

        if (S_PlayerShip.instance.detector.IsSystemReady()) { imageDetector.color = enabledColor; }
        else { imageDetector.color = disabledColor; }
    }
}
