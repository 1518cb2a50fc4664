/*
 * Shows a bar's fill by scaling its RectTransform on x.
 */
using UnityEngine;

public class S_UI_Bar : MonoBehaviour
{
    public RectTransform rectTransform;
    public Vector3 scale = Vector3.one;

    public void EnableBar() { gameObject.SetActive(true); }
    public void DisableBar() { gameObject.SetActive(false); }

    public void SetValue(float percentage)
    {
        // A fraction: 0.5 gives half width about the pivot; values are not clamped.
        scale.x = percentage;
        rectTransform.localScale = scale;
    }
}
