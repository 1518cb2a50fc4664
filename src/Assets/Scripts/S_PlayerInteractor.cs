/*
 * Each frame, sphere-casts from the player camera to find what the player is aiming at, then picks
 * one kind of interaction from the components on the hit object: generic interactables,
 * collectable space debris, mineable resources, ship resource deposits or ship weak points. Update
 * first clears the prompt text and hides both progress bars, so only the branch that runs this
 * frame can fill the prompt or show a bar. LateUpdate then shows the prompt object only if some
 * branch left text in it. Drilling progress is kept across frames in currentMiningTime and
 * minePercentage, and is zeroed on paths that stop mining, such as a miss, an unrelated target or
 * a missing drill.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class S_PlayerInteractor : MonoBehaviour
{
    public Vector3 screenCenter = new Vector3(0.5f, 0.5f, 0);
    public Transform myCamera;
    /// <summary>
    /// There are two ranges. Every kind of target is looked for within interactionDistance, and the
    /// longer mineInteractionDistance is tried only when that first cast misses, and only for
    /// mineable resources. So an asteroid at 1.8 units can be drilled, but an interactable at 1.8
    /// units shows nothing.
    /// </summary>
    public float interactionDistance = 1.5f;
    public float mineInteractionDistance = 2f;
    public Ray cameraRay;
    /// <summary>
    /// Overwritten by whichever SphereCast in Update ran last, so it only describes the current
    /// frame.
    /// </summary>
    public RaycastHit hit;

    /// <summary>
    /// Shared prompt for every branch; whether it holds any text decides its visibility in
    /// LateUpdate.
    /// </summary>
    public TMP_Text interactorDialog;
    public string lookingAt_Interactable = "[Press F to Interact]";
    public string lookingAt_CollectableDebris = "[Press F to Collect Space Debris]";
    public string lookingAt_MineableResource = "[Hold mouse left button to Mine]";
    public string lookingAt_MineableResourceButDontHaveTheDrill = "You need the Asteroid Drill to Mine resources";

    public string lookingAt_OilDeposit = "[Press F to give oil to Oil Station]";
    public string lookingAt_OilDepositButDontHaveOil = "You don't have oil. Find oil deposits to collect";
    public string lookingAt_OilDepositDrink = "[Press F to Drink oil]";
    public string lookingAt_OilDepositOilIsntReady = "Oil isn't Ready";

    public string lookingAt_EnergyDeposit = "[Press F to use Energy on the Generator]";
    public string lookingAt_EnergyDepositButDontHaveEnergy = "You don't have Energy. Find Energy Deposits to collect";

    public string lookingAt_CaptainsChair = "Captains Chair";


    public string lookingAt_RepairTarget_ThisModuloIsInPerfectState = "This module is in perfect state!";
    public string lookingAt_RepairTarget_DontHaveDebrisToRepair = "You don't have Space Debris to start repairing. Let's find some.";
    public string lookingAt_RepairTarget_DetectorPressMouseToRepair = "Hold Mouse Button down to repair!";
    public string lookingAt_RepairTarget_DontHaveWeildingMachine = "To repair Ship's modules, you will need to weild your blaster weapon";
    /// <summary>
    /// Both casts only see colliders on these layers; objects on other layers are invisible to the
    /// interactor.
    /// </summary>
    public LayerMask interactionLayers;

    /// <summary>
    /// Shows drilling progress as a 0–1 fill taken from minePercentage.
    /// </summary>
    public S_UI_Bar mininingBar;
    public S_UI_Bar repairingBar;


    /// <summary>
    /// Seconds the attack button has been held on a resource while drilling was allowed.
    /// </summary>
    float currentMiningTime;
    /// <summary>
    /// Seconds the current resource type needs to be mined; set in MiningRoutine from the resource
    /// type.
    /// </summary>
    float pointedResourceMiningTime;
    /// <summary>
    /// currentMiningTime divided by pointedResourceMiningTime; reaching 1 mines the resource.
    /// </summary>
    float minePercentage;

    void Awake()
    {
        
    }
    void Start()
    {
        // The camera comes from the global control's first-person controller, so
        // S_GeneralControl.instance and its controller must be ready before this Start runs.
        myCamera = S_GeneralControl.instance.s_firstPersonController.playerCamera;
        
        
    }

    void Update()
    {
        // Cleared every frame so a prompt from a target the player no longer aims at never
        // lingers.
        interactorDialog.text = "";

        //center of the screen in 3d space will determine the ray origin and direction
        cameraRay.origin = myCamera.transform.position;
        // The ray starts at the camera and follows its forward axis, which is the center of the
        // view.
        cameraRay.direction = myCamera.transform.forward;


        // Hidden up front; only the mining or weak-point branches turn a bar back on this frame.
        mininingBar.gameObject.SetActive(false);
        repairingBar.gameObject.SetActive(false);
        // A 0.1-radius sphere instead of a thin ray tolerates slightly off-center aim. It returns
        // the first collider on interactionLayers within interactionDistance.
        if (Physics.SphereCast(
            cameraRay,
            0.1f,
            out hit,
            interactionDistance,
            interactionLayers))
        {
            Debug.DrawLine(cameraRay.origin, hit.point);
            // All lookups use the hit collider's own object. The if-chain below sets priority in
            // this order, so an object carrying both an IInteractable and M_SpaceDebris is handled
            // only as an interactable.
            IInteractable interactable = hit.collider.transform.GetComponent<IInteractable>();
            M_SpaceDebris debris = hit.collider.transform.GetComponent<M_SpaceDebris>();

            M_MineableResource resource = hit.collider.transform.GetComponent<M_MineableResource>();

            S_Interactables_ResourceDeposit resourceDeposit = hit.collider.transform.GetComponent<S_Interactables_ResourceDeposit>();

            S_PlayerShipWeakPoint shipWeakPoint = hit.collider.transform.GetComponent<S_PlayerShipWeakPoint>();

            if(interactable != null)
            {
                // Looking away from a resource at an interactable restarts any drilling from zero.
                currentMiningTime = 0;
                InteractableDetected(interactable);
            }
            else if(debris != null)
            {
                debris.Highlight();
                currentMiningTime = 0;
                interactorDialog.text = lookingAt_CollectableDebris;
                // wasPressedThisFrame is true for a single frame, so one press collects exactly
                // one piece of debris.
                if (FPressed())
                {
                    Destroy(debris.gameObject);
                    S_GeneralControl.instance.player.ObjectCollected(S_Player.CollectedObjectType.SpaceDebris);
                }
            }
            else if(resource != null)
            {
                MiningRoutine(resource);
            }
            else if (resourceDeposit != null)
            {
                ResourceDepositLogic(resourceDeposit);
            }
            else if(shipWeakPoint != null)
            {
                WeakPointLogic(shipWeakPoint);
            }
            else
            {
                // Something on the interaction layers was hit, but it has none of the handled
                // components.
                minePercentage = 0;
                currentMiningTime = 0;
            }
        }
        else if (Physics.SphereCast(
            cameraRay,
            0.1f,
            out hit,
            mineInteractionDistance,
            interactionLayers))
        {
            // Reached only when nothing lay within interactionDistance; this longer cast accepts
            // only mineable resources.
            M_MineableResource resource = hit.collider.transform.GetComponent<M_MineableResource>();

            if (resource != null)
            {
                MiningRoutine(resource);
            }
            else
            {
                minePercentage = 0;
                currentMiningTime = 0;
            }
        }
        else
        {
            // Nothing within either range: drilling progress is dropped.
            minePercentage = 0;
            currentMiningTime = 0;
        }

        
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so text written by any branch this frame decides
        // visibility; an empty string hides the prompt object.
        interactorDialog.gameObject.SetActive(interactorDialog.text != "");
    }
    /// <summary>
    /// Checks run in order. Full health (100) only shows a message. Otherwise the player needs
    /// leftover or stored debris, tool index 2 and a held attack button, and CanRepair must pass
    /// before the module is repaired each frame. The repair bar is shown in every case.
    /// </summary>
    private void WeakPointLogic(S_PlayerShipWeakPoint weakPoint)
    {
        weakPoint.Highlight();
        if (weakPoint.GetStatus() == 100)
        {
            interactorDialog.text = lookingAt_RepairTarget_ThisModuloIsInPerfectState;
        }
        else
        {
            if (S_GeneralControl.instance.player.remainingDebrisToUse > 0 || 
                S_GeneralControl.instance.player.spaceDebrisUnits > 0)
            {

                if (S_GeneralControl.instance.player.weaponSystem.currentWeaponToolIndex == 2)
                {
                    if (AttackIsPressed())
                    {
                        if (S_GeneralControl.instance.player.CanRepair())
                        {
                            S_GeneralControl.instance.player.Repairing();

                            switch (weakPoint.myWeakPointType)
                            {
                                case S_PlayerShipWeakPoint.WeakPointType.Detector:
                                    // Repair(20) adds 20 health per second scaled by deltaTime, so
                                    // holding from 20 to 100 health takes about 4 seconds.
                                    S_PlayerShip.instance.detector.Repair(20);
                                    break;

                                case S_PlayerShipWeakPoint.WeakPointType.Generator:
                                    break;

                                case S_PlayerShipWeakPoint.WeakPointType.Thruster:
                                    break;
                            }

                            if (minePercentage >= 1)
                            {
                                currentMiningTime = 0;
                                minePercentage = 0;
                            }

                            mininingBar.gameObject.SetActive(true);
                            mininingBar.SetValue(minePercentage);
                        }

                    }
                    else
                    {
                        interactorDialog.text = lookingAt_RepairTarget_DetectorPressMouseToRepair;
                    }
                }
                else
                {
                    interactorDialog.text = lookingAt_RepairTarget_DontHaveWeildingMachine;
                }
                
            }
            else
            {
                interactorDialog.text = lookingAt_RepairTarget_DontHaveDebrisToRepair;

            }
            

            
        }

        repairingBar.gameObject.SetActive(true);
        // GetStatus returns a float from 0 to 100, so dividing by 100 gives the bar fill: 45
        // health becomes 0.45.
        repairingBar.SetValue(weakPoint.GetStatus() / 100);
    }

    /// <summary>
    /// Handles the ship's deposit stations by type. The action prompt appears only when the needed
    /// stock exists, and F acts only on the frame it is pressed.
    /// </summary>
    void ResourceDepositLogic(S_Interactables_ResourceDeposit deposit)
    {
        switch (deposit.myType)
        {
            case S_Interactables_ResourceDeposit.ResourceType.Oil:
                if(S_GeneralControl.instance.player.oilUnits > 0)
                {
                    interactorDialog.text = lookingAt_OilDeposit;

                    if (FPressed())
                    {
                        // AddOil takes one oil unit from the player without checking. The oilUnits
                        // > 0 test above is what keeps the count from going negative.
                        S_PlayerShip.instance.oilStation.AddOil();
                    }
                }
                else
                {
                    interactorDialog.text = lookingAt_OilDepositButDontHaveOil;
                    return;
                }
                break;

            case S_Interactables_ResourceDeposit.ResourceType.OilDrinking:
                
                // oilToConsume is the oil station's processed, ready-to-drink stock.
                if(S_PlayerShip.instance.oilStation.oilToConsume > 0)
                {
                    interactorDialog.text = lookingAt_OilDepositDrink;

                    if (FPressed())
                    {
                        S_PlayerShip.instance.oilStation.DrinkOil();
                    }
                }
                else
                {
                    interactorDialog.text = lookingAt_OilDepositOilIsntReady;
                    return;
                }

                break;

            case S_Interactables_ResourceDeposit.ResourceType.Energy:

                if (S_GeneralControl.instance.player.energyUnits > 0)
                {
                    interactorDialog.text = lookingAt_EnergyDeposit;

                    if (FPressed())
                    {
                        // Each press spends one energy unit for 10 health, clamped to 100, so a
                        // press at 95 health still costs a unit and ends at 100. At 100 health a
                        // press does nothing and spends nothing.
                        if(S_PlayerShip.instance.electricGenerator.systemHealth < 100)
                        {
                            S_GeneralControl.instance.player.energyUnits -= 1;
                            S_PlayerShip.instance.electricGenerator.systemHealth += 10;
                            if (S_PlayerShip.instance.electricGenerator.systemHealth > 100)
                            {
                                S_PlayerShip.instance.electricGenerator.systemHealth = 100;
                            }
                        }
                    }
                }
                else
                {
                    interactorDialog.text = lookingAt_EnergyDepositButDontHaveEnergy;
                }
                break;
        }

        
    }

    /// <summary>
    /// Drilling needs tool index 1 and a held attack button. Time accumulates only while CanDrill
    /// passes; if it fails, progress is kept but does not advance.
    /// </summary>
    void MiningRoutine(M_MineableResource resource)
    {
        resource.Highlight();

        if(S_GeneralControl.instance.player.weaponSystem.currentWeaponToolIndex == 1)
        {
            if (AttackIsPressed())
            {
                
                if (S_GeneralControl.instance.player.CanDrill())
                {
                    
                    currentMiningTime += Time.deltaTime;

                    // Oil and Energy take 5 seconds, Voidolite 10. A type with no case keeps the
                    // previous value.
                    switch (resource.myType)
                    {
                        case M_MineableResource.MineableType.Oil:
                            pointedResourceMiningTime = 5;
                            break;

                        case M_MineableResource.MineableType.Energy:
                            pointedResourceMiningTime = 5;
                            break;

                        case M_MineableResource.MineableType.Voidolite:
                            pointedResourceMiningTime = 10;
                            break;

                    }

                    // For example, 2.5 seconds held on Voidolite gives 2.5 / 10 = 0.25 on the bar.
                    minePercentage = currentMiningTime / pointedResourceMiningTime;


                    // Progress is reset before Mine so the next resource starts from zero. The
                    // sound uses the resource's position, read before Mine is called.
                    if (minePercentage >= 1)
                    {
                        currentMiningTime = 0;
                        minePercentage = 0;
                        S_GeneralControl.instance.sfx.AsteroidDestroyedInPosition(resource.transform.position);
                        
                        resource.Mine();
                    }


                    mininingBar.gameObject.SetActive(true);
                    mininingBar.SetValue(minePercentage);
                }

                


            }
            else
            {
                // Letting go restarts the timer, so drilling must be held continuously for the
                // full time.
                currentMiningTime = 0;
                
                interactorDialog.text = lookingAt_MineableResource;
            }
        }
        else
        {
            minePercentage = 0;
            currentMiningTime = 0;
            // Both values are zeroed so switching back to the drill starts a fresh count.
            interactorDialog.text = lookingAt_MineableResourceButDontHaveTheDrill;
        }

        

    }

    /// <summary>
    /// isPressed stays true every frame the button is held, which the continuous drilling and
    /// repairing need. FPressed uses wasPressedThisFrame for one-shot actions.
    /// </summary>
    bool AttackIsPressed()
    {
        return Mouse.current.leftButton.isPressed;
    }

    bool FPressed()
    {
        return Keyboard.current.fKey.wasPressedThisFrame;
    }

    void InteractableDetected(IInteractable interactable)
    {
        // CanInteract only controls the prompt. OnHover runs every frame the object is aimed at,
        // and OnPress runs on an F press whatever CanInteract returned.
        if (interactable.CanInteract())
        {
            interactorDialog.text = lookingAt_Interactable;            

        }
        interactable.OnHover();

        if (Keyboard.current.fKey.wasPressedThisFrame)
        {
            interactable.OnPress();
        }
    }
}
