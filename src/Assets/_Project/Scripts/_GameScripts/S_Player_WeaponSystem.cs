/*
 * Runs the first-person tool set: bat (index 0), drill (1) and welder (2). When no attack cooldown
 * remains and the game is not in Ship mode, it reads tool switching from the scroll wheel and keys
 * 1–3. It then runs the current tool: the bat swings on a click if the player has stamina, while
 * the drill and welder run while the button is held and the player reports it can drill or repair.
 * Held tools refresh a short timer that keeps the looping audio object active. Tool changes are
 * broadcast through the static OnToolHasChanged event.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections;

public class S_Player_WeaponSystem : MonoBehaviour
{
    public Animator weaponAnimator;
    public GameObject[] animatorObjects;
    /// <summary>
    /// While above zero, all tool input, including switching, is ignored; it counts down in
    /// unscaled time, so a zero time scale does not freeze it.
    /// </summary>
    public float attackCooldown;

    public float staminaConsumedPerAttack = 10;
    public float staminaConsumedDrillingPerSecond = 5, staminaConsumedWeldingPerSecond = 5;
    public float damagePerWeapon = 35;
    public LayerMask affectAttackLayermask;
    public float attackDistance = 1.5f, attackRadius = 0.25f;

    public AudioSource myAudioSourceUI, myAudioSourceSFX;
    public AudioClip attackSound;
    public AudioClip clip_ChangeTool;

    public int currentWeaponToolIndex;

    public Transform drillRotationalPart;
    public Animator drillAnimator;
    /// <summary>
    /// Degrees per second around the part's local up axis; -1000 turns it about 16.7 degrees per
    /// frame at 60 fps.
    /// </summary>
    public float drillSpeed = -1000f;

    public Animator weldingMachineAnimator;

    public AudioSource audioSourceLoop;
    public AudioClip clip_DrillingLoop;
    public AudioClip clip_WeldingLoop;
    /// <summary>
    /// Each frame a tool is in use sets this to 0.1 s, so the loop object is switched off about 0.1
    /// s after the button is released.
    /// </summary>
    public float audioLoopToolCooldown;

    private void Start()
    {
        drillAnimator.SetBool("Using", false);
        weldingMachineAnimator.SetBool("Using", false);

        foreach (var animObj in animatorObjects)
        {
            animObj.SetActive(false);
        }
        // currentWeaponToolIndex must index animatorObjects; since tool switching wraps through
        // 0–2, the array needs at least three entries.
        animatorObjects[currentWeaponToolIndex].SetActive(true);
    }

    private void Update()
    {
        if (attackCooldown > 0)
        {
            attackCooldown -= Time.unscaledDeltaTime;
        }
        else
        {
            if (S_GeneralControl.instance.currentControlMode != S_GeneralControl.CurrentControlMode.Ship)
            {
                CheckChangeWeaponInput();

                // reset animations to false
                drillAnimator.SetBool("Using", false);
                weldingMachineAnimator.SetBool("Using", false);

                if (currentWeaponToolIndex == 0)
                {
                    BaseballBatLogic();
                }
                else if (currentWeaponToolIndex == 1)
                {
                    // The loop clip follows the selected tool, so the next time the loop object is
                    // activated it carries the matching sound.
                    audioSourceLoop.clip = clip_DrillingLoop;
                    DrillLogic();
                }
                else if (currentWeaponToolIndex == 2)
                {
                    audioSourceLoop.clip = clip_WeldingLoop;
                    WeldingLogic();
                }
            }
        }

        if (audioLoopToolCooldown > 0)
        {
            audioLoopToolCooldown -= Time.deltaTime;
            audioSourceLoop.gameObject.SetActive(true);
        }
        else
        {
            audioSourceLoop.gameObject.SetActive(false);
        }
    }

    private void BaseballBatLogic()
    {
        // wasPressedThisFrame allows one swing per click; holding the button does not repeat it.
        if (Mouse.current.leftButton.wasPressedThisFrame
            && S_GeneralControl.instance.player.HasStamina(staminaConsumedPerAttack))
        {
            StartCoroutine(Coroutine_Attack());
        }
    }

    private void DrillLogic()
    {
        if (Mouse.current.leftButton.isPressed && S_GeneralControl.instance.player.CanDrill())
        {
            UsingDrill();
        }
    }

    private void UsingDrill()
    {
        audioLoopToolCooldown = 0.1f;
        drillRotationalPart.Rotate(Vector3.up, drillSpeed * Time.deltaTime);
        drillAnimator.SetBool("Using", true);
        S_GeneralControl.instance.player.ConsumeStamina(staminaConsumedDrillingPerSecond);
    }

    private void WeldingLogic()
    {
        if (Mouse.current.leftButton.isPressed && S_GeneralControl.instance.player.CanRepair())
        {
            UsingWelding();
        }
    }

    private void UsingWelding()
    {
        audioLoopToolCooldown = 0.1f;
        weldingMachineAnimator.SetBool("Using", true);
        S_GeneralControl.instance.player.ConsumeStamina(staminaConsumedWeldingPerSecond);
    }

    private void CheckChangeWeaponInput()
    {
        // Any scroll movement in a frame steps one tool, so a fast scroll over several frames
        // moves through several tools.
        if (Mouse.current.scroll.up.value > 0) { NextTool(); }
        if (Mouse.current.scroll.down.value > 0) { PreviousTool(); }

        // Direct selection notifies even when the same tool is picked again, which replays the
        // switch sound.
        if (Keyboard.current.digit1Key.wasPressedThisFrame) { currentWeaponToolIndex = 0; NotifyToolChanged(); }
        if (Keyboard.current.digit2Key.wasPressedThisFrame) { currentWeaponToolIndex = 1; NotifyToolChanged(); }
        if (Keyboard.current.digit3Key.wasPressedThisFrame) { currentWeaponToolIndex = 2; NotifyToolChanged(); }
    }

    void NotifyToolChanged()
    {
        foreach (var animObj in animatorObjects)
        {
            animObj.SetActive(false);
        }
        animatorObjects[currentWeaponToolIndex].SetActive(true);
        myAudioSourceUI.PlayOneShot(clip_ChangeTool);
        // Subscribers receive the new tool index after the models have been swapped.
        if (OnToolHasChanged != null) { OnToolHasChanged(currentWeaponToolIndex); }
    }

    void NextTool()
    {
        currentWeaponToolIndex++;
        // Wraps within the three tools, so scrolling past the welder returns to the bat.
        if (currentWeaponToolIndex >= 3) { currentWeaponToolIndex = 0; }
        NotifyToolChanged();
    }

    void PreviousTool()
    {
        currentWeaponToolIndex--;
        if (currentWeaponToolIndex < 0) { currentWeaponToolIndex = 2; }
        NotifyToolChanged();
    }

    IEnumerator Coroutine_Attack()
    {
        Attack();
        // The hit test waits 0.1 s after the swing animation starts, so damage lands partway
        // through the swing.
        yield return new WaitForSeconds(0.1f);
        DetermineHits();
    }

    private void Attack()
    {
        attackCooldown = 0.5f;
        // The bat cost is taken straight from currentStamina; HasStamina was checked when the
        // click was read.
        S_GeneralControl.instance.player.healthSystem.currentStamina -= staminaConsumedPerAttack;
        weaponAnimator.Play("WeaponAttack");
        myAudioSourceSFX.PlayOneShot(attackSound);
    }

    private void DetermineHits()
    {
        // DAMAGE VOIDMITES:

        // Calcular el origen y dirección del ataque
        Vector3 attackOrigin = S_GeneralControl.instance.s_firstPersonController.playerCamera.position;
        Vector3 attackDirection = S_GeneralControl.instance.s_firstPersonController.playerCamera.forward;

        // Realizar el OverlapCapsule
        Collider[] hitColliders = Physics.OverlapCapsule(
            attackOrigin,
            attackOrigin + attackDistance * attackDirection, // Distancia del ataque
            attackRadius, // Radio del OverlapCapsule
            affectAttackLayermask
        );

        // Procesar cada collider golpeado
        foreach (var collider in hitColliders)
        {
            // Si el objeto tiene un componente M_Voidmite, infligir daño
            M_Voidmite voidmite = collider.gameObject.GetComponent<M_Voidmite>();
            // A collider is checked for both components, so an object carrying both would be
            // damaged as a voidmite and as a weak point.
            S_PlayerShipWeakPoint vulnerableWeakPoint = collider.gameObject.GetComponent<S_PlayerShipWeakPoint>();

            if (voidmite != null)
            {
                // Passing the camera's forward direction makes the mite recoil away from the
                // player.
                voidmite.TakeDamage(damagePerWeapon, attackDirection);
                S_GeneralControl.instance.sfx.PlayerHitsVoidmiteInPosition(voidmite.transform.position);
            }

            if (vulnerableWeakPoint != null)
            {
                vulnerableWeakPoint.DealDamage(damagePerWeapon);
                S_GeneralControl.instance.sfx.PlayerHitsMetalInPosition(vulnerableWeakPoint.transform.position);
            }
        }
    }

    public delegate void ToolHasChanged(int toolIndex);
    public static event ToolHasChanged OnToolHasChanged;
}
