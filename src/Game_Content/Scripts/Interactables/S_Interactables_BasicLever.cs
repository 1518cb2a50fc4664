/*
 * Pressable lever that flips a boolean state, spins its handle between two stored poses and raises
 * OnLeverStateChanged. Start finds the handle, treats its scene pose as the on pose and derives
 * the off pose by turning it maxAngle about local up. Hovering refreshes a short highlight timer
 * checked in Update, presses pass through the lock flag, and every state change goes through
 * DefineVisuals, which restarts the rotation coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_Interactables_BasicLever : MonoBehaviour, IInteractable
{
    public enum LeverType { Generator, Detector, VoidChamber_InsideShip, VoidChamber_OutsideShip, Thruster }

    public delegate void LeverStateChanged(bool newState);

    public LeverType myLeverType;
    public event LeverStateChanged OnLeverStateChanged;

    public bool leverInitialState;
    public bool leverCurrentState;

    Material ledMaterial;
    public Transform rotationLever;
    public GameObject leverHighlight;
    public Vector3 currentLocalEulers;

    [SerializeField] float rotationSpeed = 2f;
    [SerializeField] float maxRotation = 45f;
    public float maxAngle = 180f;
    public float angularSpeed=120;

    public Collider myCollider;
    public bool isLocked;

    public Vector3 axis = Vector3.right;
    public Vector3 localOnEulers;
    public Vector3 localOffEulers;

    public float countdown = 0;

    private void Start()
    {
        FindReferences();

        leverCurrentState = leverInitialState;
        myCollider = gameObject.GetComponent<BoxCollider>();
        // The handle's scene pose is stored as the on pose whatever the initial state is.
        localOnEulers = rotationLever.localEulerAngles;

        // Both branches record the pose maxAngle back about local up as the off pose; the true
        // branch turns back again so the handle starts on, the false branch leaves it off.
        if(leverInitialState == false)
        {
            rotationLever.Rotate(Vector3.up*-maxAngle);

            localOffEulers = rotationLever.localEulerAngles;
        }
        else
        {
            rotationLever.Rotate(Vector3.up * -maxAngle);
            localOffEulers = rotationLever.localEulerAngles;
            rotationLever.Rotate(Vector3.up * maxAngle);
        }
    }

    /// <summary>
    /// Only when no handle is assigned, looks one up by a fixed scene object name for the lever
    /// type; the highlight is always the handle's first child.
    /// </summary>
    private void FindReferences()
    {
        if (rotationLever == null)
        {
            switch (myLeverType)
            {
                case LeverType.Generator:
                    rotationLever = GameObject.Find("PlayerShip_Lever_Generator").transform;
                    break;
                case LeverType.Detector:
                    rotationLever = GameObject.Find("PlayerShip_Lever_Detector").transform;
                    break;
                case LeverType.VoidChamber_InsideShip:
                    rotationLever = GameObject.Find("PlayerShip_Lever_VoidChamberInsideShip").transform;
                    break;
                case LeverType.VoidChamber_OutsideShip:
                    rotationLever = GameObject.Find("PlayerShip_Lever_VoidChamberGoOutside").transform;
                    break;
                case LeverType.Thruster:
                    rotationLever = GameObject.Find("PlayerShip_Lever_Thruster").transform;
                    break;
            }
               
        }

        leverHighlight = rotationLever.GetChild(0).gameObject;
    }

    /// <summary>
    /// Only resets the timer; Update turns the highlight off about 0.1 s after the last hover.
    /// </summary>
    public void Highlight()
    {
        countdown = 0.1f;
    }

    void Update()
    {
        currentLocalEulers = rotationLever.localEulerAngles;

        if (countdown >= 0)
        {
            leverHighlight.SetActive(true);
            countdown -= Time.deltaTime;

        }
        else
        {
            leverHighlight.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the handle maxAngle about local vertical, the sign set by the target state, at
    /// angularSpeed degrees per second; e.g. 180 at 120 and 60 fps is 2 degrees a frame for 90
    /// frames, about 1.5 s.
    /// </summary>
    private IEnumerator Coroutine_Rotate(bool rotationOn)
    {
        yield return null;

        float rotatedAngle = 0f;
        if (rotationOn) axis = Vector3.up;
        else axis = Vector3.down;

        // Sums each step's absolute size until maxAngle is reached; the last step can overshoot,
        // and the line after the loop turns back by that excess.
        while (rotatedAngle < maxAngle)
        {
            // Calculate rotation for this frame
            float angleThisFrame = -angularSpeed * Time.deltaTime;

            // Track absolute rotation
            rotatedAngle += Mathf.Abs(angleThisFrame);

            // Apply rotation
            rotationLever.Rotate(axis * angleThisFrame);

            yield return null;
        }

        // Ensure exact final angle
        rotationLever.Rotate(-axis * (maxAngle - rotatedAngle));
        // Snapping to the stored pose keeps drift from frame steps or an interrupted earlier turn
        // from accumulating.
        if (rotationOn) rotationLever.localEulerAngles = localOnEulers;
        else rotationLever.localEulerAngles = localOffEulers;

    }

    /// <summary>
    /// Besides the flag read by OnPress and CanInteract, disables the BoxCollider taken in Start.
    /// </summary>
    public void LockLever()
    {
        isLocked = true;
        myCollider.enabled = false;
    }

    public void UnlockLever()
    {
        isLocked = false;
        myCollider.enabled = true;
    }

    public void OnHover()
    {
        Highlight();
    }

    public void OnPress()
    {
        if (!isLocked)
            ChangeLeverState();
    }

    public bool CanInteract()
    {
        return !isLocked;
    }

    /// <summary>
    /// Sets the state and animates the handle without raising OnLeverStateChanged; neither this nor
    /// SetLeverState below plays the lever sound.
    /// </summary>
    public void SetLeverStateNoNotify(bool s)
    {
        leverCurrentState = s;
        DefineVisuals();
    }
    public void SetLeverState(bool s)
    {
        leverCurrentState = s;
        DefineVisuals();

        if(OnLeverStateChanged!=null)
            OnLeverStateChanged(leverCurrentState);
    }

    /// <summary>
    /// Press path: plays the lever sound at this position, flips the state, animates and notifies
    /// listeners with the new value.
    /// </summary>
    void ChangeLeverState()
    {
        S_GeneralControl.instance.sfx.LeverActionedInPosition(transform.position);
        leverCurrentState = !leverCurrentState;
        DefineVisuals();

        if (OnLeverStateChanged != null)
            OnLeverStateChanged(leverCurrentState);
    }

    void DefineVisuals()
    {
        if (ledMaterial != null)
        {
            if (leverCurrentState)
            {
                ledMaterial.color = Color.green;
                ledMaterial.SetColor("_EmissionColor", Color.green);
            }
            else
            {
                ledMaterial.color = Color.red;
                ledMaterial.SetColor("_EmissionColor", Color.red);
            }
        }

        // Stopping running coroutines first keeps two turns from driving the handle at once.
        StopAllCoroutines();
        StartCoroutine(Coroutine_Rotate(leverCurrentState));
    }


    /// <summary>
    /// Slerps the handle's local x rotation to maxRotation when the current state is on, else 0,
    /// then logs by newState; duration is Euler distance over rotationSpeed × 100, e.g. 45 degrees
    /// at speed 2 takes 0.225 s.
    /// </summary>
    IEnumerator MoveLever(bool newState)
    {

        Quaternion startRotation = rotationLever.localRotation;
        Quaternion targetRotation = Quaternion.Euler(leverCurrentState ? maxRotation : 0, 0, 0);

        float elapsedTime = 0f;
        float duration = Vector3.Distance(startRotation.eulerAngles, targetRotation.eulerAngles) / (rotationSpeed * 100);

        while (elapsedTime < duration)
        {
            rotationLever.localRotation = Quaternion.Slerp(startRotation, targetRotation, (elapsedTime / duration));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        rotationLever.localRotation = targetRotation;

        if (newState)
        {
            OnLeverActivated();
        }
        else
        {
            OnLeverDeactivated();
        } 
    }

    private void OnLeverActivated()
    {
        Debug.Log("Lever activated!");
    }

    private void OnLeverDeactivated()
    {
        Debug.Log("Lever deactivated!");
    }
    /// <summary>
    /// Turns the handle about local x at 90 degrees per second while the x-angle condition for the
    /// given state holds, logging the angle every frame.
    /// </summary>
    private IEnumerator Coroutine_LeverAction(bool state)
    {
        yield return null;
        if (state)
        {
            while (rotationLever.localEulerAngles.x > -70)
            {
                currentLocalEulers = rotationLever.localEulerAngles;
                Debug.Log(rotationLever.localEulerAngles.x);
                rotationLever.Rotate((-Vector3.right * 90 )* Time.deltaTime, Space.Self);

                yield return null;
            }
        }
        else
        {
            while (rotationLever.localEulerAngles.x < 0)
            {
                currentLocalEulers = rotationLever.localEulerAngles;
                Debug.Log(rotationLever.localEulerAngles.x);
                rotationLever.Rotate((Vector3.right * 90) * Time.deltaTime, Space.Self);

                yield return null;
            }
        }
    }
}
