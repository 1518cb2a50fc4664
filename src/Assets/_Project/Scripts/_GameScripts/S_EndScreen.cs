/*
 * Once the player's voidolite count reaches the required amount, hides the mined indicator and
 * shows the end screen; pressing Space hides both and disables the component.
 */
using UnityEngine;

using UnityEngine.InputSystem;
using UnityEngine.UI;

public class S_EndScreen : MonoBehaviour
{
    public GameObject voidoliteMinedIndicator;
    public GameObject endScreenIndicator;

    void Start()
    {
        endScreenIndicator.SetActive(false);
    }

    void Update()
    {
        if (S_GeneralControl.instance.player.voidoliteUnits >= S_GeneralControl.instance.player.voidoliteNeeded)
        {
            voidoliteMinedIndicator.SetActive(false);
            endScreenIndicator.SetActive(true);
        }

        if (endScreenIndicator.activeInHierarchy)
        {
            if (Keyboard.current.spaceKey.wasPressedThisFrame)
            {
                voidoliteMinedIndicator.SetActive(false);
                endScreenIndicator.SetActive(false);
                // Disabling stops Update; otherwise the threshold check would reopen the panel on
                // the next frame, since the count still meets it.
                enabled = false;
            }
        }
    }
}
