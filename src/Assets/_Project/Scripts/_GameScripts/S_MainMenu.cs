/*
 * Runs a main-menu attract loop: the screen starts black, fades in over about two seconds, holds a
 * camera view for four seconds, fades to black and cuts to the next entry in cameraPositions,
 * wrapping around. PlayGame stops that loop, raises the blackout overlay above the menu, fades to
 * black and loads build index 1. The other buttons open external pages.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using System.Collections;

using UnityEngine.UI;

public class S_MainMenu : MonoBehaviour
{
    public CanvasGroup blackoutCanvasGroup;

    public Transform[] cameraPositions;
    public Transform cameraTransform;
    public int cameraPositionIndex;

    private void Start()
    {
        StartCoroutine(Coroutine_MainMenu());

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private IEnumerator Coroutine_MainMenu()
    {
        // initializations
        blackoutCanvasGroup.alpha = 1;
        blackoutCanvasGroup.interactable = false;
        cameraTransform.position = cameraPositions[0].position;
        // Setting forward copies the view direction of the marker transform.
        cameraTransform.forward = cameraPositions[0].forward;

        while (true)
        {
            yield return StartCoroutine(FadeOutBlackOut(0.5f));

            yield return new WaitForSeconds(4);

            yield return StartCoroutine(FadeInBlackOut(0.5f));

            cameraPositionIndex++;
            // Wraps to the first view, so the loop cycles through every marker endlessly.
            if (cameraPositionIndex >= cameraPositions.Length) { cameraPositionIndex = 0; }
            cameraTransform.position = cameraPositions[cameraPositionIndex].position;
            cameraTransform.forward = cameraPositions[cameraPositionIndex].forward;
        }
    }

    /// <summary>
    /// Speed is alpha per second: 0.5 takes about 2 seconds to reach black and 1.5 about 0.67
    /// seconds.
    /// </summary>
    private IEnumerator FadeInBlackOut(float speed)
    {
        blackoutCanvasGroup.interactable = false;
        while (blackoutCanvasGroup.alpha < 1)
        {
            blackoutCanvasGroup.alpha += speed * Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator FadeOutBlackOut(float speed)
    {
        while (blackoutCanvasGroup.alpha > 0)
        {
            blackoutCanvasGroup.alpha -= speed * Time.deltaTime;
            yield return null;
        }

        // The group becomes interactable only once fully transparent, so menu input under it is
        // off during fades.
        blackoutCanvasGroup.interactable = true;
    }

    public void PlayGame()
    {
        // Halts the attract loop and any fade in progress, so two coroutines never change alpha at
        // once.
        StopAllCoroutines();
        // Drawing the overlay last among its siblings puts the fade in front of the menu elements.
        blackoutCanvasGroup.transform.SetAsLastSibling();
        StartCoroutine(Coroutine_NewGame());
    }

    IEnumerator Coroutine_NewGame()
    {
        yield return StartCoroutine(FadeInBlackOut(1.5f));
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene(1); // main Scene Build Index
    }

    public void Button_Fensabex_Sketchfab()
    {
        Application.OpenURL("https://sketchfab.com/modeler-example");
    }

    public void Button_Fensabex_YT()
    {
        Application.OpenURL("https://www.youtube.com/@modeler-example");
    }

    public void Button_Zenvovo_Github()
    {
        Application.OpenURL("https://github.com/developer-example");
    }

    public void Button_Zenvovo_YT()
    {
        Application.OpenURL("https://www.youtube.com/channel/developer-example");
    }
}
