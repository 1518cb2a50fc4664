using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the canvas group while the player's alive state matches displayWhenAlive and hides it
/// otherwise. Only alpha and interactable are changed.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class S_UIPlayer_DisplayCanvasGroupAliveStatus : MonoBehaviour
{
    // If we want to display while alive, set this to true
    public bool displayWhenAlive = true;

    CanvasGroup myCanvasGroup;
    void Start()
    {
        if (myCanvasGroup == null)
        {
            myCanvasGroup = GetComponent<CanvasGroup>();
        }
        // We add the function to check the player in the events
        S_Player.OnAliveStatusChanged += AliveStatusChanged;
        // Applies the current state at once, since the event reports only later changes.
        AliveStatusChanged(S_GeneralControl.instance.player.isAlive);
    }

    void OnDestroy()
    {
        S_Player.OnAliveStatusChanged -= AliveStatusChanged;
    }

    void AliveStatusChanged(bool newState)
    {
        if (myCanvasGroup == null)
        {
            myCanvasGroup = GetComponent<CanvasGroup>();
        }
        // In short, the canvas is displayed exactly when newState equals displayWhenAlive.
        if (newState)
        {
            // When the player is Alive
            if (displayWhenAlive) // if we want to see it
            {
                DisplayCanvas();
            }
            else // we don't want to see it
            {
                HideCanvas();
            }
        }
        else
        {
            // When the player is not alive
            if (displayWhenAlive) // if we want to see it
            {
                HideCanvas();
                
            }
            else // we don't want to see it
            {
                DisplayCanvas();
            }
        }

    }

    void DisplayCanvas()
    {
        myCanvasGroup.alpha = 1;
        myCanvasGroup.interactable = true;
    }

    void HideCanvas()
    {
        myCanvasGroup.alpha = 0;
        myCanvasGroup.interactable = false;
    }
}
