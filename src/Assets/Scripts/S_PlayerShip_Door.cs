/*
 * Slides two door halves apart and back with coroutines when other code calls SetDoorState or
 * ForceDoorState. Closed positions are captured from the parts' local positions in Start. Leaving
 * the trigger while the door is open schedules a close after closeDelay.
 */
using System.Collections;
using UnityEngine;

public class S_PlayerShip_Door : MonoBehaviour
{
    [Header("Door Parts")]
    [SerializeField] private Transform leftDoorPart;
    [SerializeField] private Transform rightDoorPart;

    [Header("Optional")]
    [SerializeField] private AudioSource doorSound;     // Store the actual audio source
    [Header("Movement Settings")]
    [SerializeField] private float openDistance = 2f;
    /// <summary>
    /// A move lasts 1 / openSpeed seconds, so 2 gives 0.5 seconds.
    /// </summary>
    [SerializeField] private float openSpeed = 2f;
    [SerializeField] private float closeDelay = 3f;

    private Vector3 leftDoorClosed;
    private Vector3 rightDoorClosed;
    /// <summary>
    /// Holds the requested state; it flips when a move starts, not when the move finishes.
    /// </summary>
    private bool isOpen;
    private Coroutine doorCoroutine;
    private Coroutine closeCoroutine;
    /// <summary>
    /// Read and cleared by the next MoveDoorParts, so it silences exactly one move.
    /// </summary>
    public bool skipSoundForFollowingStateChange;

    void Start()
    {
        // Store the closed positions
        if (leftDoorPart != null)
            leftDoorClosed = leftDoorPart.localPosition;
        if (rightDoorPart != null)
            rightDoorClosed = rightDoorPart.localPosition;
    }

    private void OnDestroy()
    {
       
    }

    public void ForceDoorState(bool state)
    {
        // ForceDoorState is the silent variant: it arms the flag only when the state actually
        // changes, so a no-op call leaves no flag behind to mute a later move.
        if (isOpen != state)
        {
            skipSoundForFollowingStateChange = true;
            SetDoorState(state);
        }
        
    }
    public void SetDoorState(bool state)
    {
        // Asking for the current state does nothing, so a move in progress is not restarted.
        if (state == isOpen)
        {
            return;
        }
        isOpen = state;
        
        // Stop any existing door movement
        if (doorCoroutine != null)
            StopCoroutine(doorCoroutine);
        // Stopping a pending close keeps an earlier exit from shutting a door that was just
        // reopened.
        if (closeCoroutine != null)
            StopCoroutine(closeCoroutine);

        doorCoroutine = StartCoroutine(MoveDoorParts(isOpen));
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") || isOpen)
            return;
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player") || !isOpen)
            return;
        
        if (closeCoroutine != null)
            StopCoroutine(closeCoroutine);
        // Restarting the timer means only the latest exit counts toward the delay.
        closeCoroutine = StartCoroutine(CloseDoorAfterDelay());
    }

    private IEnumerator CloseDoorAfterDelay()
    {
        yield return new WaitForSeconds(closeDelay);
        
        // The door may have been closed by other code during the wait.
        if (isOpen)
        {
            SetDoorState(false);
        }
    }

    private IEnumerator MoveDoorParts(bool opening)
    {
        float elapsedTime = 0f;
        float duration = 1f / openSpeed;
        
        // Target positions
        Vector3 leftTarget = leftDoorClosed + (opening ? Vector3.left * openDistance : Vector3.zero);
        Vector3 rightTarget = rightDoorClosed + (opening ? Vector3.right * openDistance : Vector3.zero);
        
        // Starting from the current positions lets a move interrupted halfway reverse without a
        // jump.
        Vector3 leftStart = leftDoorPart.localPosition;
        Vector3 rightStart = rightDoorPart.localPosition;
        if(!skipSoundForFollowingStateChange)
        {
            if (doorSound != null)
            {
                doorSound.Play();
            }
        }
        // Cleared right after the sound check so only this one move is silent.
        skipSoundForFollowingStateChange = false;


        while (elapsedTime < duration)
        {
            float normalizedTime = elapsedTime / duration;
            // SmoothStep eases in and out, so the halves start and stop gently instead of at
            // constant speed.
            float easedTime = Mathf.SmoothStep(0f, 1f, normalizedTime);
            
            if (leftDoorPart != null)
                leftDoorPart.localPosition = Vector3.Lerp(leftStart, leftTarget, easedTime);
            if (rightDoorPart != null)
                rightDoorPart.localPosition = Vector3.Lerp(rightStart, rightTarget, easedTime);
            
            // Time advances after the positions are set, so the last frame inside the loop stays
            // short of 1 and the assignments after the loop finish the move.
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        // Ensure final positions are exact
        if (leftDoorPart != null)
            leftDoorPart.localPosition = leftTarget;
        if (rightDoorPart != null)
            rightDoorPart.localPosition = rightTarget;
    }
}
