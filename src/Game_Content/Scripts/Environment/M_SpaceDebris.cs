/*
 * Shows the first child as a highlight for about 0.1 s after each Highlight call, enabling itself
 * only while that timer runs and otherwise staying disabled.
 */
using UnityEngine;

public class M_SpaceDebris : MonoBehaviour
{
    private float countdown = 0;
    private GameObject highlightObject;

    private void Start()
    {
        enabled = false;

        highlightObject = transform.GetChild(0).gameObject;
        highlightObject.SetActive(false);
    }

    private void Update()
    {
        if (countdown >= 0)
        {
            highlightObject.SetActive(true);
            countdown -= Time.deltaTime;
        }
        else
        {
            highlightObject.SetActive(false);
            enabled = false;
        }
    }

    public void Highlight()
    {
        countdown = 0.1f;
        enabled = true;
    }
}
