/*
 * Toggles a tutorial window with the T key and shows one of two hints telling which press comes
 * next.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class S_UI_Tutorial : MonoBehaviour
{
    public GameObject tutorialWindow;
    public GameObject messageEnableTutorial;
    public GameObject messageDisableTutorial;

    // Start is called before the first frame update
    void Start()
    {
        // Hidden on start whatever its scene state, so the enable hint shows first.
        tutorialWindow.SetActive(false);
        messageEnableTutorial.SetActive(!tutorialWindow.activeInHierarchy);
        messageDisableTutorial.SetActive(tutorialWindow.activeInHierarchy);
    }

    // Update is called once per frame
    void Update()
    {
        // True only on the frame the key goes down, so holding T toggles once.
        if (Keyboard.current.tKey.wasPressedThisFrame)
        {
            tutorialWindow.SetActive(!tutorialWindow.activeInHierarchy);
            messageEnableTutorial.SetActive(!tutorialWindow.activeInHierarchy);
            messageDisableTutorial.SetActive(tutorialWindow.activeInHierarchy);
        }
    }
}
