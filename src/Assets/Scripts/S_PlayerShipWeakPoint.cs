/*
 * Makes a part of the player ship both a repair target and an enemy target, forwarding health
 * reads and damage to the module on S_PlayerShip.instance that matches myWeakPointType. The
 * highlight is a short self-disabling timer: Highlight re-arms the countdown and enables the
 * component, and Update shows the highlight object until the countdown goes negative, then hides
 * it and disables itself.
 */
using UnityEngine;

public class S_PlayerShipWeakPoint : MonoBehaviour, IEnemyTarget
{
    public WeakPointType myWeakPointType;
    public float countdown;
    public GameObject highlightObject;

    void Start()
    {
        highlightObject.SetActive(false);
        // Starts disabled, so Update runs only after Highlight turns it on.
        this.enabled = false;
    }

    void Update()
    {
        if(countdown >= 0)
        {
            highlightObject.SetActive(true);
            countdown -= Time.deltaTime;
        }
        else
        {
            highlightObject.SetActive(false);
            this.enabled = false;
        }
    }

    public void Highlight()
    {
        // The interactor calls this every frame while aiming, so 0.1 seconds keeps the highlight
        // steady and it fades about 0.1 seconds after the aim leaves.
        countdown = 0.1f;
        this.enabled = true;
    }

    public bool IsAlive()
    {
        // Alive means the matching module's health is above 0; an unhandled type counts as dead.
        switch (myWeakPointType)
        {
            case WeakPointType.Detector:
                return S_PlayerShip.instance.detector.systemHealth > 0;
                

            case WeakPointType.Generator:
                return S_PlayerShip.instance.electricGenerator.systemHealth > 0;
                

            case WeakPointType.Thruster:
                return S_PlayerShip.instance.thrusters.systemHealth > 0;
                
            default:
                return false;
                
        }
    }

    public void DealDamage(float damage)
    {
        // An unhandled type takes no damage.
        switch (myWeakPointType)
        {
            case WeakPointType.Detector:
                S_PlayerShip.instance.detector.DealDamage(damage);
                break;


            case WeakPointType.Generator:
                S_PlayerShip.instance.electricGenerator.DealDamage(damage);
                break;


            case WeakPointType.Thruster:
                S_PlayerShip.instance.thrusters.DealDamage(damage);
                break;
        }
    }

    // Returns the status of the target in percentage
    public float GetStatus()
    {
        // The module's systemHealth is returned as is; callers treat 100 as full and divide by 100
        // for a 0–1 fill.
        switch (myWeakPointType)
        {
            case WeakPointType.Detector:
                return S_PlayerShip.instance.detector.systemHealth;


            case WeakPointType.Generator:
                return S_PlayerShip.instance.electricGenerator.systemHealth;


            case WeakPointType.Thruster:
                return S_PlayerShip.instance.thrusters.systemHealth;

            default:
                return 0;
        }
    }

    // Returns the position of the target
    public Vector3 GetPosition()
    {
        return transform.position;
    }

    // Returns the Transform of the target
    public Transform GetTransform()
    {
        return transform;
    }
    public enum WeakPointType
    {
        Detector,
        Generator,
        Thruster,
    }
}
